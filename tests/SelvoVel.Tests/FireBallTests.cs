using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SelvoVel.FireBall;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class FireBallTests
    {
        private readonly ActivityHost _host;

        public FireBallTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The first word missed (its first distractor), then in the redo pass its other wrong card
        /// and then the right one: each try is recorded under the word's own question number, 1,
        /// with the card picked (distractor 1, distractor 2, then 0 for the right answer).
        /// </summary>
        [Fact]
        public void EachTryAtAMissedWordIsRecordedUnderItsQuestionWithTheCardPicked()
        {
            using (var activity = _host.Start("FireBall"))
            {
                var stateManager = activity.StateManager;
                var missedWord = Play(activity, () => stateManager.State == 14);

                var responses = Property<Dictionary<string, ActivityMasteryData>>(activity, "Test_masteryScoresData")["wba_" + missedWord].Responses;
                Assert.Equal(new[] { "1:1:1", "1:2:2", "1:0:3" }, responses.Select(r => r.QuestionNumber + ":" + r.Response + ":" + r.AttemptNumber));
            }
        }

        /// <summary>
        /// After a run with a redo pass, Play Again scores every word of the data set again, not
        /// only the one missed before.
        /// </summary>
        [Fact]
        public void APlayAgainAfterARedoPassScoresEveryWord()
        {
            using (var activity = _host.Start("FireBall"))
            {
                var stateManager = activity.StateManager;
                Play(activity, () => stateManager.State == 16 && UserInput.IsEnabled);
                // The nav bar's Play Again.
                var end = DateTime.Now.AddSeconds(10);
                while (stateManager.State != 8 && DateTime.Now < end)
                {
                    _host.Click(new QuaviTix.Point(361, 546));
                    Thread.Sleep(100);
                }
                _host.RunUntil(() => stateManager.State == 8 && stateManager.Interaction > 1, 10);

                Assert.Equal(6, Property<Dictionary<string, ActivityMasteryData>>(activity, "Test_masteryScoresData").Count);
            }
        }

        /// <summary>
        /// A question whose second distractor the data gives as a number is built with that
        /// number as its word, as the first distractor's would be.
        /// </summary>
        [Fact]
        public void ASecondDistractorGivenAsANumberIsTheQuestionsWord()
        {
            var json = "{\"Datasets\":[{\"Dataset\":0,\"WordPart\":\"ight\",\"FirstDemoQuestions\":[],\"SecondDemoQuestions\":[]," +
                       "\"Questions\":[{\"Target\":\"night\",\"Distractor1\":\"nest\",\"Distractor2\":7}]}]}";
            using (var activity = _host.Start("EndOfProduct"))
            {
                var data = new FireBallData(0, new FireBallDataProvider(json, new DynamicDataProvider(null, null)), activity.Factory.AudioFactory, activity.Factory.TextFactory, activity.MediaSet);

                Assert.Equal(new[] { "nest", "7" }, data.GetQuestions()[0].DistractorWords.Select(word => word.GetText()));
            }
        }

        /// <summary>
        /// Plays until the condition holds: the demo cards and every word right, but the first
        /// word, first missed with its first distractor and in the redo pass with its second.
        /// Returns the missed word.
        /// </summary>
        private string Play(Activity activity, Func<bool> until)
        {
            var stateManager = activity.StateManager;
            // Input is off until the activity turns it on (an earlier test may have left it on).
            UserInput.Disable();
            string missedWord = null;
            var end = DateTime.Now.AddSeconds(180);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "The activity did not get there within three minutes");
                var question = Property<FireBallQuestion>(activity, "CurrentQuestion");
                if (UserInput.IsEnabled && question != null)
                {
                    IText word = null;
                    switch (stateManager.State)
                    {
                        case 2:
                        case 6:
                        case 12:
                            word = question.TargetWord;
                            break;
                        case 8:
                            if (missedWord == null && Property<Dictionary<string, ActivityMasteryData>>(activity, "Test_masteryScoresData").All(data => data.Value.Responses.Count == 0))
                            {
                                missedWord = question.TargetWord.GetText();
                                word = question.DistractorWords[0];
                            }
                            else
                            {
                                word = question.TargetWord;
                            }
                            break;
                        case 11:
                            word = question.DistractorWords[1];
                            break;
                    }
                    if (word != null)
                    {
                        var cards = Property<bool>(activity, "ShowingBlueCards") ? Property<List<IGraphic>>(activity, "BlueCards") : Property<List<IGraphic>>(activity, "RedCards");
                        var card = cards.FirstOrDefault(c => ReferenceEquals(c.Vars["word"], word));
                        if (card != null)
                        {
                            _host.Click(card.ScreenRect.Center);
                        }
                    }
                }
                _host.Frames(1);
                Thread.Sleep(5);
            }
            return missedWord;
        }

        private static T Property<T>(Activity activity, string name)
        {
            return (T)typeof(FireBall.FireBall).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
        }
    }
}
