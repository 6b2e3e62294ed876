using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using ValneRex.Sprites;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class IntroToInferentialQuestionsTests
    {
        private readonly ActivityHost _host;

        public IntroToInferentialQuestionsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// After the first wrong answer to question 3 (state 17) the pupil must pick a new answer:
        /// a press on submit before that is not taken, and the lesson stays in state 17 without
        /// an error.
        /// </summary>
        [Fact]
        public void SubmitIsNotTakenBeforeANewAnswerAfterTheFirstWrongAnswerToQuestion3()
        {
            using (var activity = _host.Start("IntroToInferentialQuestions", 1))
            {
                var stateManager = activity.StateManager;
                // Input is off until the lesson turns it on (an earlier test may have left it on).
                UserInput.Disable();
                var errors = new List<string>();
                stateManager.ExceptionCaught += (s, e) => errors.Add(e.ExceptionInfo + ": " + e.Exception.Message);

                // The lesson's presses: the "inferential" text, the brain, questions 1 and 2
                // answered right and question 3 wrong.
                var end = DateTime.Now.AddSeconds(120);
                while (!(stateManager.State == 17 && UserInput.IsEnabled))
                {
                    Assert.True(DateTime.Now < end, "State 17 was not reached within two minutes");
                    if (UserInput.IsEnabled)
                    {
                        switch (stateManager.State)
                        {
                            case 1:
                                Click(Field<ISprite>(activity, "_inferentialText"));
                                break;
                            case 5:
                                Click(Field<ISprite>(activity, "_brains"));
                                break;
                            case 8:
                            case 9:
                            case 10:
                                var answers = Field<List<IButtonSprite>>(activity, "_answerButtons");
                                var correct = Field<int>(activity, "_correctAnswerIndex");
                                Click(answers[stateManager.State == 10 ? (correct + 1) % answers.Count : correct]);
                                Click(Field<ISprite>(activity, "_submitButton"));
                                break;
                        }
                    }
                    _host.Frames(1);
                    Thread.Sleep(5);
                }

                Click(Field<ISprite>(activity, "_submitButton"));
                _host.Frames(10);

                Assert.Equal(17, stateManager.State);
                Assert.Empty(errors);
            }
        }

        private static T Field<T>(Activity activity, string name)
        {
            return (T)typeof(IntroToInferentialQuestions.IntroToInferentialQuestions).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
        }

        private void Click(ISprite sprite)
        {
            _host.Click(sprite.ScreenRect.Center);
        }
    }
}
