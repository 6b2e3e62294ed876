using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TextWrapTests
    {
        private readonly ActivityHost _host;

        public TextWrapTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A text with a width set wraps there unless its code turns WordWrap off
        /// (TextBookParagraph cuts a book paragraph into lines where the text wraps); FitTextToWidth
        /// still shrinks the font until the text is one line (ActivityMenu's header).
        /// </summary>
        [Fact]
        public void ATextWithAWidthWrapsThereAndFitTextToWidthKeepsItOnOneLine()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var paragraph = activity.InitializeText("Many people think that bats are creepy. But, bats can be helpful.");
                paragraph.Width = 150;
                var header = activity.InitializeText("Many people think that bats are creepy.");
                header.Width = 150;
                header.FitTextToWidth(header.Width);

                Assert.True(paragraph.IsWrapped);
                Assert.False(header.IsWrapped);
                Assert.True(header.NaturalWidth <= 150);
            }
        }
    }
}
