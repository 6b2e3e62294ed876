/*
 * Plays one video as a question step that has no answer and records no result. The constructor
 * takes the first video name from the question's media items. Initialize creates that video and
 * adds its download wait. SetUp places it, hooks its Finished event and hides the check button.
 * When the video finishes, Answered fires.
 */
using System;
using System.Linq;
using QuaviTix;
using ValneRex;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class LexileTestsVideoPlayer : TestQuestionPlayer
    {
        public const string FIRST_TIME_VIDEO = "LT_firstTime";
        public const string OUTRO_VIDEO = "LT_outro";
        public const string RETURNING_VIDEO = "LT_returning";

        private readonly string _videoName;
        private IVideo _video;

        public LexileTestsVideoPlayer(QuestionPlayerDependencies dependencies) : base(dependencies, false)
        {
            ShouldRecordResults = false;
            // First() throws if the media items contain no video names.
            _videoName = Data.MediaItems.GetVideoNames().First();
        }

        public override WaitEvent[] Initialize()
        {
            var waitEvents = base.Initialize();
            _video = Factory.VideoFactory.Create(AudioManager, MediaSet, _videoName, null);

            return waitEvents.Concat(new DownloadWaitEvent[] { new DownloadWaitEvent(_video) }).ToArray();
        }

        public override void SetUp()
        {
            _video.Location = new Point(0, 0);

            _video.Finished += OnVideoEnded;
            Videos.Add(_video);

            CheckButton.Visible = false;

            // Check is hidden before base.SetUp runs.
            base.SetUp();
        }

        public override void Play()
        {
            _video.Play();

            base.Play();
            // Hidden again after base.Play, so the button stays hidden whatever base.Play did to
            // it.
            CheckButton.Visible = false;
        }

        public override void Dispose()
        {
            // Detached so a late Finished event can't fire Answered on a disposed player.
            _video.Finished -= OnVideoEnded;
            base.Dispose();
        }

        private void OnVideoEnded(object sender, EventArgs e)
        {
            FireAnswered(this, new EventArgs());
        }

    }
}
