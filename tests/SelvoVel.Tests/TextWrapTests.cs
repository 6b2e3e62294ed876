using QuaviTix;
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

        /// <summary>
        /// CenterAndLeftJustifyOnParent gives the text its parent's box less the margin at each
        /// side: the lines wrap at that width and stand in the middle of the parent's height
        /// (WhatsTheProblem's passage in its text background).
        /// </summary>
        [Fact]
        public void CenterAndLeftJustifyOnParentWrapsTheTextInItsParentsBox()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var box = activity.InitializeRectangleSprite(new Rect(0, 0, 300, 200));
                var passage = activity.InitializeText("Many people think that bats are creepy. But, bats can be helpful.", box);
                passage.CenterAndLeftJustifyOnParent(20);

                Assert.True(passage.IsWrapped);
                Assert.Equal(260, passage.Width);
                Assert.Equal(20, passage.X);
                Assert.Equal((200 - passage.NaturalHeight) / 2.0, passage.ConvertPositionToLocation(0).Y);
            }
        }
    }
}
