/*
 * Checks that WaitForAudio holds the activity until its sound has played. At interaction 0, the
 * lambda given to One starts a wait on the sound and notes the time. The first time it runs at a
 * later interaction, it notes the time again. After 100 frames, the gap between the two times must
 * be at least the sound's TotalTime and at most three frames more.
 */
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class AudioWaitTests
    {
        private readonly ActivityHost _host;

        public AudioWaitTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void WaitForAudioHoldsTheNextInteractionUntilTheAudioEnds()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                // audio stays null until the interaction-0 branch runs, so if that branch never
                // runs within the 100 frames, the TotalTime check below throws a
                // NullReferenceException instead of failing an assert.
                IAudio audio = null;
                float played = 0, next = 0;
                activity.One = a =>
                {
                    if (a.StateManager.Interaction == 0)
                    {
                        audio = a.InitializeAudio("NoSuchAudio");
                        a.WaitForAudio(audio);
                        played = UnityEngine.Time.time;
                    }
                    else if (next == 0)
                    {
                        next = UnityEngine.Time.time;
                    }
                };

                _host.Frames(100);

                // A positive length keeps the range check meaningful, because with a TotalTime of
                // 0 any gap of up to three frames would pass.
                Assert.True(audio.TotalTime > 0);
                // For example, with a TotalTime of 2 s and a FrameSeconds of 0.02, next - played
                // must lie between 2 and 2.06.
                Assert.InRange(next - played, audio.TotalTime, audio.TotalTime + 3 * ActivityHost.FrameSeconds);
            }
        }
    }
}
