using QuaviTix;
using ValneRex.Enum;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PressTests
    {
        private readonly ActivityHost _host;

        public PressTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void APressReachesAnEnabledSpriteOnly()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var ended = 0;
                activity.Ended += (s, e) => ended++;
                _host.Frames(2);
                var check = activity.NavBar.GetButtonSprite(NavBarButton.LetsGo);
                var centre = new Point(check.ScreenX + check.Width / 2, check.ScreenY + check.Height / 2);

                activity.NavBar.DisableButton(NavBarButton.LetsGo);
                _host.Click(centre);
                Assert.Equal(0, ended);

                activity.NavBar.EnableButton(NavBarButton.LetsGo);
                _host.Click(centre);
                Assert.Equal(1, ended);
            }
        }

        /// <summary>
        /// StopTheTimeBugs enables its question box and listens on it; the question is a text
        /// made in the box and never enabled. The text takes a press on its characters beyond the
        /// box (the automation finds its click point) and the box is pressed with it; on the box's
        /// own art the box stays the sprite pressed (SpellBall's ball under its letter).
        /// </summary>
        [Fact]
        public void APressOnATextInAnEnabledSpriteIsThatSpritesPress()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var box = activity.InitializeGraphic("question_box");
                var question = activity.InitializeText("Which bug is fast?", box);
                question.Location = new Point(5, 1);
                box.Enable();
                activity.EnableUserInput();
                var pressed = 0;
                box.Pressed += (s, e) => pressed++;
                _host.Frames(2);

                var onBox = new Point(box.ScreenX + 10, box.ScreenY + 10);
                Assert.False(question.IsClickable && question.HitTest(onBox));
                _host.Click(new Point(box.ScreenX + box.Width + 10, box.ScreenY + 10));
                Assert.Equal(1, pressed);
            }
        }

        /// <summary>
        /// ComicTalk enables its character's outline and listens on it; the outline's highlight
        /// overlay is never enabled. Shown while the outline is highlighted, the overlay takes a
        /// press (the automation finds its click point) and the outline is pressed with it.
        /// </summary>
        [Fact]
        public void APressOnAShownHighlightOverlayIsItsGraphicsPress()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var outline = activity.InitializeGraphic("character_outline");
                var overlay = activity.InitializeGraphic("character_outline_hi");
                outline.HighlightSprite = overlay;
                overlay.Location = new Point(40, 0);
                outline.Enable();
                activity.EnableUserInput();
                var pressed = 0;
                outline.Pressed += (s, e) => pressed++;
                _host.Frames(2);

                Assert.False(overlay.IsClickable);
                outline.Highlight();
                _host.Click(new Point(overlay.ScreenX + 5, overlay.ScreenY + 5));
                Assert.Equal(1, pressed);
            }
        }

        /// <summary>
        /// A text takes presses on its whole box as the code widened it (the table of contents'
        /// page numbers, x4); on the art of an enabled sprite it lies in only on its characters, so
        /// the sprite stays pressable around them (LetsBounce's card under its word).
        /// </summary>
        [Fact]
        public void ATextTakesPressesOnItsWidenedBoxButLeavesItsSpritesArtToIt()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var number = activity.InitializeText("4", 20.0);
                number.Location = new Point(300, 200);
                number.Width *= 4;
                number.ZIndex = 1000;
                number.Enable();
                var card = activity.InitializeGraphic("card");
                card.Resize(100, 100);
                card.Location = new Point(100, 300);
                card.ZIndex = 1000;
                card.Enable();
                var word = activity.InitializeText("b", card);
                word.Width = card.Width;
                word.Height = card.Height;
                word.Center();
                word.Enable();
                var pressed = 0;
                number.Pressed += (s, e) => pressed++;
                word.Pressed += (s, e) => pressed += 10;
                _host.Frames(2);

                _host.Click(new Point(number.ScreenX + number.Width * 0.75, 210));
                _host.Click(new Point(card.ScreenX + 5, card.ScreenY + 5));

                Assert.Equal(1, pressed);
            }
        }
    }
}
