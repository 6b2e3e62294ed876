using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaviTix;
using SelvoVel.LexileTests;
using ValneRex.Components;
using ValneRex.Framework;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class LexileTestsTests
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;

        private readonly ActivityHost _host;

        public LexileTestsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The practice question and then the first scored question answered with their keys: the
        /// score counts the scored question as one correct of one.
        /// </summary>
        [Fact]
        public void ACorrectAnswerIsScoredAsCorrect()
        {
            using (var activity = _host.Start("LexileTests", 0))
            {
                try
                {
                    // The practice question (state 2), then the first scored question (state 7).
                    AnswerWithTheKey(activity, 2);
                    AnswerWithTheKey(activity, 7);

                    var scores = (Dictionary<string, ActivityPercentageData>)typeof(LexileTests.LexileTests)
                        .GetMethod("ConvertPersistentDataToPercentageData", Flags).Invoke(activity, null);
                    var score = scores.Values.Single();
                    Assert.Equal(1, score.NumPossible);
                    Assert.Equal(1, score.NumCorrect);
                }
                finally
                {
                    // The question's sprites are its own, not the activity's, so they go with it
                    // (as the outro disposes the last question).
                    CurrentQuestion(activity)?.Dispose();
                }
            }
        }

        /// <summary>
        /// Waits until the state takes input (from its interaction 4 on), then presses the key
        /// among the question's answers and the ready button.
        /// </summary>
        private void AnswerWithTheKey(Activity activity, int state)
        {
            _host.RunUntil(() => activity.StateManager.State == state && activity.StateManager.Interaction > 4);
            Assert.Equal(state, activity.StateManager.State);

            var question = CurrentQuestion(activity);
            var choices = (IMultipleCorrect)typeof(LexileTestsQuestion).GetField("_subComponent", Flags).GetValue(question);
            Click(choices.Answers()[question.CorrectAnswer]);
            Click((ISprite)typeof(LexileTests.LexileTests).GetField("_readyButton", Flags).GetValue(activity));
        }

        private static LexileTestsQuestion CurrentQuestion(Activity activity)
        {
            return (LexileTestsQuestion)typeof(LexileTests.LexileTests).GetField("_currentQuestion", Flags).GetValue(activity);
        }

        private void Click(ISprite sprite)
        {
            _host.Click(new Point(sprite.ScreenX + sprite.Width / 2, sprite.ScreenY + sprite.Height / 2));
        }
    }
}
