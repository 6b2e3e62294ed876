using System.Reflection;
using SelvoVel.AnswerOnYourOwn;
using SelvoVel.Passage;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class AnswerOnYourOwnTests
    {
        private readonly ActivityHost _host;

        public AnswerOnYourOwnTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Once the activity waits for an answer, the small book takes presses (a press on it
        /// enlarges it), on its first page and on its spreads.
        /// </summary>
        [Fact]
        public void TheSmallBookCanBePressedWhileAnswersAreAwaited()
        {
            using (var activity = _host.Start("AnswerOnYourOwn", 1))
            {
                _host.RunUntil(() => activity.StateManager.State == 13 && activity.StateManager.Interaction >= 2);
                Assert.Equal(13, activity.StateManager.State);

                var book = (ResizablePassageBook)activity.GetType().GetProperty("Test_Book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                Assert.True(book._graphics.FirstPageBkgd.IsClickable);
                Assert.True(book._graphics.TwoPageBkgd.IsEnabled);
            }
        }

        /// <summary>
        /// The glossary set up from file names loads the clips they name, the word's and the
        /// definition's, on a glossary that has no clip yet.
        /// </summary>
        [Fact]
        public void AGlossarySetUpFromFileNamesLoadsTheirClips()
        {
            using (var activity = _host.Start("AnswerOnYourOwn", 1))
            {
                var glossary = new Glossary(activity);

                glossary.SetUpGlossaryForWord("cat", "cat_word", "a small pet", "cat_definition", "noun", null, "", null, "", null);

                Assert.Equal("cat_word", glossary.GetWordAudio().AudioName);
                Assert.Equal("cat_definition", glossary.GetDefinitionAudio().AudioName);
                Assert.Null(glossary.GetPartOfSpeechAudio());
            }
        }
    }
}
