using System.Collections.Generic;
using Xunit;

namespace SelvoVel.Tests
{
    public class PauseManagerTests
    {
        /// <summary>
        /// The pause button's second press resumes: Paused is raised once, for the pause, when
        /// IsPaused already tells it.
        /// </summary>
        [Fact]
        public void PauseTwiceRaisesPausedOnceWhilePaused()
        {
            var pauseManager = new PauseManager(new NoopLogger());
            var pausedSeen = new List<bool>();
            pauseManager.Paused += (s, e) => pausedSeen.Add(pauseManager.IsPaused);

            pauseManager.Pause();
            pauseManager.Pause();

            Assert.Equal(new[] { true }, pausedSeen);
            Assert.False(pauseManager.IsPaused);
        }
    }
}
