/*
 * Runs FigurativelySpeaking on data set 2 until it waits for the learner in state 200. It clicks
 * the middle of a wrong sentence in the passage, presses the check button, and waits for state
 * 212. The activity's private fields are read by reflection through Field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Sprites;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class FigurativelySpeakingTests
    {
        private readonly ActivityHost _host;

        public FigurativelySpeakingTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Data set 2's passage: a wrong sentence pressed and checked on the first try is no
        /// longer a choice and is greyed when the learner is asked to try again.
        /// </summary>
        [Fact]
        public void AWrongSentenceCheckedOnTheFirstTryIsRemovedAndGreyed()
        {
            using (var activity = _host.Start("FigurativelySpeaking", 2))
            {
                var stateManager = activity.StateManager;
                // Input is disabled first, so the wait below ends only once the activity enables
                // it again in state 200.
                UserInput.Disable();
                _host.RunUntil(() => stateManager.State == 200 && UserInput.IsEnabled, 60);
                var passage = Field<ISelectableText>(activity, "_readPassageText");
                var wrong = Field<Dictionary<string, string>>(activity, "_data")["PassageIncorrect1"];

                var text = passage.TextObject;
                // The click index is the middle of the wrong sentence, its start plus half its
                // length. For example, a 30-character sentence starting at index 100 gives 115.
                var index = text.GetText().IndexOf(wrong) + wrong.Length / 2;
                // The character's location within the text is added to the text's screen corner to
                // give the click point.
                _host.Click(new Point(text.ScreenRect.X, text.ScreenRect.Y) + text.ConvertPositionToLocation(index));
                _host.Click(Field<IGraphic>(activity, "_checkButtonGraphic").ScreenRect.Center);
                _host.RunUntil(() => stateManager.State == 212, 10);

                Assert.Equal(212, stateManager.State);
                Assert.DoesNotContain(wrong, passage.GetChoices());
                Assert.True(text.IsTextGrayed(wrong));
            }
        }

        /// <summary>
        /// A name that is not a non-public instance field of FigurativelySpeaking makes GetField
        /// return null, and this call then throws.
        /// </summary>
        private static T Field<T>(Activity activity, string name)
        {
            return (T)typeof(FigurativelySpeaking.FigurativelySpeaking).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
        }
    }
}
