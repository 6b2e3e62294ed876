/*
 * Plays the intro's question audios one after another and treats the end of that sequence as the
 * answer, so the test moves on without the child pressing anything.
 */
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// The test's opening screen: it records no result, reads its own audio and moves the test on
    /// when the reading ends.
    /// </summary>
    internal class TestIntro : TestQuestionPlayer
    {
        private AudioSequence _introAudio;

        public TestIntro(QuestionPlayerDependencies dependencies) : base(dependencies, false)
        {
            ShouldRecordResults = false;
        }

        public override void SetUp()
        {
            base.SetUp();

            // Hidden because there is nothing to check; the audio ending stands in for the answer.
            CheckButton.Visible = false;
            _introAudio = new AudioSequence(QuestionAudios.ToArray());
            _introAudio.Stopped += IntroAudioStopped;
        }

        public override void Play()
        {
            base.Play();
            AudioManager.PlayInstruction(_introAudio);
        }

        public override void Dispose()
        {
            // The null check covers disposal without SetUp having run, when no sequence exists
            // yet.
            if (_introAudio != null) _introAudio.Stopped -= IntroAudioStopped;
            base.Dispose();
        }

        private void IntroAudioStopped(object sender, AudioSequenceEventArgs e)
        {
            // Fires the same answered signal a real question would, which moves the test on once
            // the reading stops.
            FireAnswered(this, new System.EventArgs());
        }
    }
}
