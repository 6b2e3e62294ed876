/*
 * Plays the first video named in the question's media data at the screen origin with the check
 * button hidden, and reports the question as answered when the video finishes. Initialize must run
 * before SetUp, since SetUp places and registers the video that Initialize creates.
 */
using System;
using System.Linq;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class UnitTestsVideoPlayer : TestQuestionPlayer
    {
        /// <summary>
        /// Media names for the intro, resume and outro videos; the video actually played is chosen
        /// from the question data in the constructor.
        /// </summary>
        public const string PreFirstTime = "PPT_pre_first_time";
        public const string PreBeginning = "PPT_pre_intro";
        public const string PreResume = "PPT_pre_resume";
        public const string PreEnding = "PPT_pre_outro";
        public const string PostBeginning = "PPT_post_intro";
        public const string RetentionBeginning = "PPT_retention_intro";
        public const string PostRetentionResume = "PPT_post_retention_resume";
        public const string PostRetentionEnding = "PPT_post_retention_outro";

        private readonly string _videoName;
        private IVideo _video;

        public UnitTestsVideoPlayer(QuestionPlayerDependencies dependencies) : base(dependencies)
        {
            _videoName = Data.MediaItems.GetVideoNames().First();
        }

        public override WaitEvent[] Initialize()
        {
            var sceneReady = base.Initialize();

            _video = Factory.VideoFactory.Create(AudioManager, MediaSet, _videoName);

            var downloadEvents = new[]
            {
                new DownloadWaitEvent(_video)
            };

            return sceneReady.Concat(downloadEvents).ToArray();
        }

        public override void SetUp()
        {
            _video.Location = new Point(0, 0);
            _video.Finished += OnVideoEnded;
            Videos.Add(_video);

            CheckButton.Visible = false;

            base.SetUp();
        }

        public override void Play()
        {
            _video.Play();

            base.Play();
            // The check button is hidden again after base.Play, so it stays hidden whatever the
            // base playback step does to it.
            CheckButton.Visible = false;
        }

        public override void Dispose()
        {
            _video.Finished -= OnVideoEnded;
            base.Dispose();
        }

        /// <summary>
        /// The video finishing is the only thing in this class that raises Answered and completes
        /// the question.
        /// </summary>
        private void OnVideoEnded(object sender, EventArgs e)
        {
            FireAnswered(this, new EventArgs());
        }
    }
}
