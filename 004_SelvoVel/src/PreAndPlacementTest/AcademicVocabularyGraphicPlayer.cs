using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Academic vocabulary question with the question's picture in a frame left of the answers.
    /// </summary>
    internal class AcademicVocabularyGraphicPlayer : AcademicVocabularyAudioPlayer
    {
        private IGraphic _pictureFrame;
        private IGraphic _questionIcon;

        public AcademicVocabularyGraphicPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            var baseEvents = base.Initialize();

            _pictureFrame = Factory.GraphicFactory.Create(MediaSet, "image_icon_frame");
            _questionIcon = Factory.GraphicFactory.Create(MediaSet, Data.MediaItems.GetGraphicNames().First());
            QuestionDisposables.Add(_pictureFrame);
            QuestionDisposables.Add(_questionIcon);

            return baseEvents.Concat(new[] { new DownloadWaitEvent(_pictureFrame), new DownloadWaitEvent(_questionIcon) }).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            _pictureFrame.ZIndex = ContentZIndex;
            _questionIcon.ChangeParentTo(_pictureFrame);
            _questionIcon.Resize(FrameGraphicSize, FrameGraphicSize);
            _questionIcon.Location = GetIconPointInFrame(_pictureFrame, _questionIcon);
            // Left of the answer box, level with its middle.
            _pictureFrame.Location = new Point(WhiteBox.X - _pictureFrame.Width - WhiteBoxMargin, WhiteBox.Y + WhiteBox.Height / 2 - _pictureFrame.Height / 2);
        }
    }
}
