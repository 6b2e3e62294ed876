/*
 * Plays the question's video over the screen first, and only once it ends starts the audio
 * question's own Play. Initialize makes setup wait for the video to download, SetUp puts the video
 * on top and listens for its end, and Dispose stops listening.
 */
using System;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Academic vocabulary question that first plays the question's video over the screen; the
    /// question is read and answered once the video ends.
    /// </summary>
    internal class AcademicVocabularyVideoPlayer : AcademicVocabularyAudioPlayer
    {
        private IVideo _video;

        public AcademicVocabularyVideoPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            var baseEvents = base.Initialize();

            // Only the first video name is used. With no video names, First() throws.
            _video = Factory.VideoFactory.Create(AudioManager, MediaSet, Data.MediaItems.GetVideoNames().First());
            Videos.Add(_video);

            // The download wait is added to the base waits, so the question does not start before
            // both the video and the base media are ready.
            return baseEvents.Concat(new[] { new DownloadWaitEvent(_video) }).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            _video.Location = new Point(0, 0);
            // One level above ContentZIndex, so the video covers the question content while it
            // plays.
            _video.ZIndex = ContentZIndex + 1;
            _video.Finished += OnVideoFinished;
        }

        public override void Play()
        {
            _video.Play();
        }

        public override void Dispose()
        {
            _video.Finished -= OnVideoFinished;
            base.Dispose();
        }

        private void OnVideoFinished(object sender, EventArgs e)
        {
            _video.Visible = false;
            base.Play();
        }
    }
}
