/*
 * Builds an on-screen keyboard inside a running activity, lays out its keys, places and enables
 * it, and clicks the middle of its C key. The KeyPressed handler must then see the lowercase
 * letter 'c'.
 */
using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class KeyboardTests
    {
        private readonly ActivityHost _host;

        public KeyboardTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void AnOnScreenKeyTypesItsLetterInLowerCase()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                _host.Frames(2);
                // WordWarehouse's keyboard: a word is spelled by pressing its letters.
                var keyboard = activity.InitializeKeyboard("WW_keyboard", "WW_keyboard_button", "WW_keyboard_button_hi", "WW_keyboard_button_hi");
                keyboard.LayoutKeys(new Point(0, 0), 40, 40, 5, 5, 10);
                keyboard.Location = new Point(100, 100);
                keyboard.Enable();
                // Starting from '\0' means that if KeyPressed never fires, the assert fails by
                // showing '\0' instead of a letter.
                var typed = '\0';
                keyboard.KeyPressed += (s, e) => typed = e.LastInputChar;
                // Two frames run after the keyboard is enabled and placed, and before the click.
                _host.Frames(2);

                var key = keyboard.GetKeyButton(KeyCode.C);
                _host.Click(new Point(key.ScreenX + key.Width / 2, key.ScreenY + key.Height / 2));

                Assert.Equal('c', typed);
            }
        }
    }
}
