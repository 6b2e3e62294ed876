using System.Collections.Generic;
using System.Reflection;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class WhatsTheStoryTests
    {
        private readonly ActivityHost _host;

        public WhatsTheStoryTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// At the end of the book the activity enables the nav bar's Move On button, which its
        /// test asks for as NextPage.
        /// </summary>
        [Fact]
        public void TheEndOfTheBookOffersNextPage()
        {
            using (var activity = _host.Start("WhatsTheStory", 1))
            {
                _host.Frames(5);
                activity.StateManager.GoToState(4);
                for (var i = 0; i < 2000 && !(activity.StateManager.State == 4 && activity.StateManager.Interaction >= 2); i++)
                {
                    _host.Frames(1);
                }

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.NextPage));
            }
        }

        /// <summary>
        /// The second story-map question reuses the first one's three answer buttons: a press on
        /// one plays its new answer's audio alone.
        /// </summary>
        [Fact]
        public void APressOnTheSecondQuestionPlaysOnlyItsAnswer()
        {
            using (var activity = _host.Start("WhatsTheStory", 1))
            {
                var stateManager = activity.StateManager;
                var played = new List<string>();
                activity.AudioManager.AudioStarted += (s, e) => played.Add(e.AudioRecord.Name);
                // Once the book is made, the story map and its first question (setting).
                _host.RunUntil(() => stateManager.State == 1 && stateManager.Interaction >= 15, 60);
                stateManager.GoToState(6);
                AskNextQuestion(stateManager);
                var button = (IGraphic)typeof(WhatsTheStory.WhatsTheStory).GetField("_button1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                _host.Click(button.ScreenRect.Center);
                // Answered right; the story map and the second question (character).
                stateManager.GoToState(10);
                AskNextQuestion(stateManager);

                played.Clear();
                _host.Click(button.ScreenRect.Center);

                Assert.Single(played);
            }
        }

        /// <summary>
        /// Once the story map waits for its next part to be pressed, goes on to its question.
        /// </summary>
        private void AskNextQuestion(ValneRex.Manager.IStateManager stateManager)
        {
            _host.RunUntil(() => stateManager.State == 6 && stateManager.Interaction > 3, 30);
            stateManager.GoToState(7);
            _host.RunUntil(() => stateManager.State == 7 && stateManager.Interaction > 2 && UserInput.IsEnabled, 30);
        }
    }
}
