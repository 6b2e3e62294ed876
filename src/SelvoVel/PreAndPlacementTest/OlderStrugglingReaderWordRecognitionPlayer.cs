/*
 * Extends the word-recognition player with one extra clip, which is downloaded alongside the base
 * assets and placed first in the question audio.
 */
using System.Linq;
using SelvoVel.Framework;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal class OlderStrugglingReaderWordRecognitionPlayer : WordRecognitionPlayer
    {
        private IAudio _selectTheWordYouHear;

        public OlderStrugglingReaderWordRecognitionPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            var waitEvents = base.Initialize();

            _selectTheWordYouHear = Factory.AudioFactory.Create(MediaSet, "PT_50", GetAudioTypeByAudioName("PT_50"));

            // The clip's download wait is appended to the base waits, so it loads together with
            // the base assets.
            return waitEvents.Concat(new DownloadWaitEvent[] {
                new DownloadWaitEvent(_selectTheWordYouHear)}).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            // Index 0 puts the clip ahead of whatever base.SetUp placed in QuestionAudio, so this
            // insert has to follow that call.
            QuestionAudio.Audios.Insert(0, _selectTheWordYouHear);
        }
    }
}
