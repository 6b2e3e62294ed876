using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TextHighlightTests
    {
        private readonly ActivityHost _host;

        public TextHighlightTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A text is highlighted while some of its characters are: AffixAction marks the changed
        /// letters of its word (HighlightText) and its test waits for the word's IsHighlighted;
        /// FigurativelySpeaking unhighlights a HighlightSubstring. The other letters keep their
        /// colour, and the new text of SetText has no highlight.
        /// </summary>
        [Fact]
        public void ATextWithHighlightedLettersIsHighlighted()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var word = activity.InitializeText("stopped");
                Assert.False(word.IsHighlighted);

                word.HighlightText("p", 2);
                Assert.True(word.IsHighlighted);
                Assert.StartsWith("stop<color=", word.GetTextMeshText(true));

                word.SetText("stopped");
                Assert.False(word.IsHighlighted);
            }
        }
    }
}
