/*
 * Adds a framed picture to the yes/no grammar audio question and arranges the question text,
 * picture and passage text in a column. Initialize creates the frame and the single passage
 * graphic, registers both for disposal and appends their downloads to the base wait events. SetUp
 * then nests the icon in the frame and sizes the white and yellow boxes around the laid-out
 * controls.
 */
namespace SelvoVel.PreAndPlacementTest
{
    using Common;
    using ValneRex.Event;
    using ValneRex.Sprites;
    using ValneRex.WireEntities;
    using SelvoVel.Framework;
    using System.Collections.Generic;
    using System.Linq;
    /// <summary>
    /// This is the class representing the YesNoGrammarGraphic question type
    /// </summary>
    internal class YesNoGrammarGraphicPlayer : YesNoGrammarAudioPlayer
    {
        private IGraphic _pictureFrame;
        private IGraphic _questionIcon;

        public YesNoGrammarGraphicPlayer(QuestionPlayerDependencies dependencies)
            : base(dependencies)
        {
        }

        public override WaitEvent[] Initialize()
        {
            var baseEvents = base.Initialize();

            _pictureFrame = Factory.GraphicFactory.Create(MediaSet, "image_icon_frame");
            // Single throws unless the passage has exactly one graphic name.
            _questionIcon = Factory.GraphicFactory.Create(MediaSet, Data.TestPassage.MediaItems.GetGraphicNames().Single());

            QuestionDisposables.Add(_pictureFrame);
            QuestionDisposables.Add(_questionIcon);

            var newEvents = new[]
                {
                    new DownloadWaitEvent(_pictureFrame),
                    new DownloadWaitEvent(_questionIcon)
                };
            
            return baseEvents.Concat(newEvents).ToArray();
        }
        
        public override void SetUp()
        {
            base.SetUp();

             _pictureFrame.ZIndex = 2;

            _questionIcon.ChangeParentTo(_pictureFrame);
            _questionIcon.Resize(150, 150);

            _questionIcon.Location = GetIconPointInFrame(_pictureFrame, _questionIcon);

            var controls = new List<ISprite> { QuestionText, _pictureFrame, PassageText };
            // Distributes the controls in list order between (TotalMargin,100) and
            // (TotalMargin,500).
            controls.EvenlyDistribute(new Point(TotalMargin, 100), new Point(TotalMargin, 500));

            // Centres the frame horizontally within the text region and keeps its Y. For example,
            // at X=40 with TextRegionWidth 600 and width 200, X becomes 40 + 300 - 100 = 240.
            _pictureFrame.Location = new Point((_pictureFrame.Location.X + TextRegionWidth / 2) - _pictureFrame.Width / 2, _pictureFrame.Location.Y);

            // This runs after the frame move, so the white box, padded by 15, covers the frame's
            // final position.
            var whiteBoundingRect = controls.BoundingRect(15);
            WhiteBox.Resize(whiteBoundingRect.Width, whiteBoundingRect.Height);
            WhiteBox.Location = whiteBoundingRect.TopLeft;

            // The yellow box covers only the passage text, with 5 of padding.
            var yellowBoundingRect = new[] { PassageText }.BoundingRect(5);
            YellowBox.Resize(yellowBoundingRect.Width, yellowBoundingRect.Height);
            YellowBox.Location = yellowBoundingRect.TopLeft;
        }
    }
}
