using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A box with a text that the user ticks or clears.
    /// </summary>
    public class CheckBox : GuiObject
    {
        public GuiContent Content;

        public bool Checked;

        public CheckBox(string text)
        {
            GuiObjectType = GuiObjectType.CheckBox;
            Content = new GuiContent { Text = text };
        }

        /// <summary>
        /// Flips Checked when the box is enabled.
        /// </summary>
        public void Toggle()
        {
            if (Enabled)
            {
                Checked = !Checked;
            }
        }
    }
}
