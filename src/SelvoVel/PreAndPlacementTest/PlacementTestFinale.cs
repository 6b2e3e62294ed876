/*
 * Plays a closing video, then a closing clip, then fires Answered, and records no result.
 * Initialize creates both media and adds their download waits. SetUp hides the check button and
 * chains them: the video's Finished event starts the clip, and the clip's Stopped event calls
 * FireAnswered. Play starts the video, and Dispose unhooks both handlers before base disposal.
 */
using System;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PlacementTestFinale : TestQuestionPlayer
    {
        private IVideo _finaleVideo;
        private IAudio _youveFinishedTheTestLetsGo;

        public PlacementTestFinale(QuestionPlayerDependencies dependencies) : base(dependencies, false)
        {
            ShouldRecordResults = false;
        }

        public override WaitEvent[] Initialize()
        {
            var waitEvents = base.Initialize();

            _youveFinishedTheTestLetsGo = Factory.AudioFactory.Create(MediaSet, "PT_39", GetAudioTypeByAudioName("PT_39"));

            // The video name is read from LocationManager when Initialize runs, so it follows
            // whichever location is current at that moment.
            _finaleVideo = Factory.VideoFactory.Create(AudioManager, MediaSet, LocationManager.CurrentLocationVideoName);
            Videos.Add(_finaleVideo);
            
            return waitEvents.Concat(new DownloadWaitEvent[] {
                new DownloadWaitEvent(_finaleVideo),
                new DownloadWaitEvent(_youveFinishedTheTestLetsGo),
            }).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            CheckButton.Visible = false;

            _finaleVideo.Location = new Point(0, 0);
            // The video goes at ZIndex 2, which sets it above sprites on lower layers.
            _finaleVideo.ZIndex = 2;
            _finaleVideo.Finished += OnFinaleVideoOnFinished;

            _youveFinishedTheTestLetsGo.Stopped += OnYouveFinishedTheTestLetsGoOnStopped;
        }

        private void OnYouveFinishedTheTestLetsGoOnStopped(object s, AudioEventArgs e)
        {
            // This is the only place this player reports completion, so it depends on the clip
            // actually reaching Stopped.
            FireAnswered(this, new EventArgs());
        }

        private void OnFinaleVideoOnFinished(object s, EventArgs e)
        {
            AudioManager.Play(_youveFinishedTheTestLetsGo);
        }

        public override void Play()
        {
            base.Play();

            _finaleVideo.Play();
        }

        public override void Dispose()
        {
            // Both handlers are unhooked before base.Dispose so that no event reaches the player
            // after it is torn down.
            _finaleVideo.Finished -= OnFinaleVideoOnFinished;
            _youveFinishedTheTestLetsGo.Stopped -= OnYouveFinishedTheTestLetsGoOnStopped;

            base.Dispose();
        }
    }
}
