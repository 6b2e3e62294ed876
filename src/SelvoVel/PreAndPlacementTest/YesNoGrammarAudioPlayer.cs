using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Yes/no grammar question: the question and the passage's sentence stand in a white box in the
    /// text region at the left, the sentence on a yellow box, and the yes and no answers stand right
    /// of the region. The question is read aloud and input opens when the reading ends.
    /// </summary>
    internal class YesNoGrammarAudioPlayer : GrammarAudioPlayer
    {
        protected const int TotalMargin = 50;
        protected const int TextRegionWidth = 500;

        protected IText PassageText;
        protected IRectangleSprite YellowBox;

        public YesNoGrammarAudioPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override void SetUp()
        {
            base.SetUp();

            PassageText = Factory.TextFactory.Create(Data.TestPassage.Text);
            PassageText.FontSize = QuestionFontSize;
            PassageText.ZIndex = ContentZIndex;
            QuestionDisposables.Add(PassageText);

            var controls = new List<ISprite> { QuestionText, PassageText };
            controls.EvenlyDistribute(new Point(TotalMargin, 150), new Point(TotalMargin, 400));

            // The answers go down the right of the text region.
            var optionX = TotalMargin + TextRegionWidth + 2 * WhiteBoxMargin;
            Options.EvenlyDistribute(new Point(optionX, 200), new Point(optionX, 400));

            var whiteBoundingRect = controls.BoundingRect(WhiteBoxMargin);
            WhiteBox.Resize(whiteBoundingRect.Width, whiteBoundingRect.Height);
            WhiteBox.Location = whiteBoundingRect.TopLeft;

            YellowBox = Factory.RectangleFactory.Create(new[] { PassageText }.BoundingRect(5));
            YellowBox.SetColor(HighlightBoxBackgoundColor);
            YellowBox.ZIndex = BoxZIndex + 1;
            QuestionDisposables.Add(YellowBox);
        }
    }
}
