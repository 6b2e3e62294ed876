using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Listening comprehension question with the passage's picture in a frame left of the answers.
    /// </summary>
    internal class ListeningComprehensionGraphicPlayer : ListeningComprehensionAudioPlayer
    {
        private IGraphic _pictureFrame;
        private IGraphic _passageIcon;

        public ListeningComprehensionGraphicPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            var baseEvents = base.Initialize();

            _pictureFrame = Factory.GraphicFactory.Create(MediaSet, "image_icon_frame");
            _passageIcon = Factory.GraphicFactory.Create(MediaSet, Data.TestPassage.MediaItems.GetGraphicNames().First());
            QuestionDisposables.Add(_pictureFrame);
            QuestionDisposables.Add(_passageIcon);

            return baseEvents.Concat(new[] { new DownloadWaitEvent(_pictureFrame), new DownloadWaitEvent(_passageIcon) }).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            _pictureFrame.ZIndex = ContentZIndex;
            _passageIcon.ChangeParentTo(_pictureFrame);
            _passageIcon.Resize(FrameGraphicSize, FrameGraphicSize);
            _passageIcon.Location = GetIconPointInFrame(_pictureFrame, _passageIcon);
            // Left of the answer box, level with its middle.
            _pictureFrame.Location = new Point(WhiteBox.X - _pictureFrame.Width - WhiteBoxMargin, WhiteBox.Y + WhiteBox.Height / 2 - _pictureFrame.Height / 2);
        }
    }
}
