/*
 * Plays the TutorialScrollAndMultipleCorrect activity until it reaches state 3, then presses the
 * bolded word in the passage by calling the activity's private press handler. It checks that this
 * press moves the state machine on to state 4.
 */
using System.Reflection;
using ValneRex.Manager;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TutorialScrollAndMultipleCorrectTests
    {
        private readonly ActivityHost _host;

        public TutorialScrollAndMultipleCorrectTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void APressOnTheBoldRealEndsTheFirstScrollTutorial()
        {
            using (var activity = _host.Start("TutorialScrollAndMultipleCorrect", 0))
            {
                // The loop stops at state 3 with Interaction at least 2, or after 3000 frames. The
                // assert then catches the timeout case.
                for (var i = 0; i < 3000 && !(activity.StateManager.State == 3 && activity.StateManager.Interaction >= 2); i++)
                {
                    _host.Frames(1);
                }
                Assert.Equal(3, activity.StateManager.State);

                // The tutorial bolds "Real" in the passage's last paragraph and asks the learner to press it.
                var type = typeof(global::SelvoVel.TutorialScrollAndMultipleCorrect.TutorialScrollAndMultipleCorrect);
                var paragraph = (IText)type.GetField("_paragraphText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                // Index + 2 points inside the four-letter word rather than at its first character.
                // ConvertPositionToLocation gives a location that is then offset by the
                // paragraph's screen location, which makes it a screen point.
                var point = paragraph.ConvertPositionToLocation(paragraph.GetTextMeshText().IndexOf("Real") + 2) + ((ISprite)paragraph).ScreenLocation;
                // Before the press, the point is moved 7 units down from the location the
                // conversion returned.
                point.Y += 7;
                // The handler is invoked directly, with the paragraph as sender, so no real click
                // is needed. It still takes two frames for the state change to show.
                type.GetMethod("OnParagraphPressed", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(activity, new object[] { paragraph, new PressEventArgs { Point = point } });
                _host.Frames(2);

                Assert.Equal(4, activity.StateManager.State);
            }
        }
    }
}
