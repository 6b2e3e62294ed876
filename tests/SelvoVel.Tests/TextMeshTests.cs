using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TextMeshTests
    {
        private readonly ActivityHost _host;

        public TextMeshTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A test finds a word in the mesh text and places its click by that index
        /// (Test_TutorialScrollAndMultipleCorrect's bold word): the wraps and the text's own
        /// newlines must not move the words on.
        /// </summary>
        [Fact]
        public void TheMeshTextHoldsEachWordAtItsIndexInTheText()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                const string passage = "BATS\n\nMany people think that bats are creepy. But, bats can be helpful.";
                var text = activity.InitializeText(passage);
                text.WordWrap = true;
                text.Width = 150;

                Assert.True(text.IsWrapped);
                Assert.Equal(passage.IndexOf("helpful"), text.GetTextMeshText().IndexOf("helpful"));
            }
        }

        /// <summary>
        /// The first commit finds a text's object by "Sprite_" and its text: SilabasRepaso takes
        /// its syllable's TextMesh by GameObject.Find, the TextExpert and TextExplorer tests look
        /// for their headings as "Sprite_Land".
        /// </summary>
        [Fact]
        public void ATextsObjectIsNamedSpriteAndItsText()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                activity.InitializeText("Land");

                Assert.NotNull(UnityEngine.GameObject.Find("Sprite_Land").GetComponent<UnityEngine.TextMesh>());
            }
        }
    }
}
