using System.Collections.Generic;
using System.Reflection;
using QuaviTix;
using ValneRex.Framework;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class RecognizeLetterSoundsTests
    {
        private readonly ActivityHost _host;

        public RecognizeLetterSoundsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The face's eyebrow, blink and eye timers each schedule their successor when they fire,
        /// so each fires once: had they repeated, every firing would add another repeating timer.
        /// </summary>
        [Fact]
        public void TheFaceAnimationTimersFireOnce()
        {
            using (var activity = _host.Start("RecognizeLetterSounds", 1))
            {
                for (var frame = 0; !(activity.StateManager.State == 1 && activity.StateManager.Interaction >= 7) && frame < 4000; frame++)
                {
                    _host.Frames(1);
                }

                // The first character's background.
                _host.Click(new Point(63, 53));
                for (var frame = 0; !(activity.StateManager.State == 2 && activity.StateManager.Interaction >= 3) && frame < 4000; frame++)
                {
                    _host.Frames(1);
                }

                var timers = (List<IActivityTimer>)typeof(RecognizeLetterSounds.RecognizeLetterSounds).GetField("_timers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                Assert.NotEmpty(timers);
                Assert.DoesNotContain(timers, timer => timer.Repeats);
            }
        }
    }
}
