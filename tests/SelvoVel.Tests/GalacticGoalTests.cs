using Uniject.Impl;
using Xunit;

namespace SelvoVel.Tests
{
    public class GalacticGoalTests
    {
        /// <summary>
        /// The arrow and space keys typed on the keyboard are the keys GalacticGoal's desktop
        /// tutorial waits for (UP_ARROW, DOWN_ARROW, SPACE).
        /// </summary>
        [Fact]
        public void TheTypedArrowAndSpaceKeysAreTheTutorialsKeys()
        {
            Assert.Equal(new[] { QuaviTix.KeyCode.UP_ARROW, QuaviTix.KeyCode.DOWN_ARROW, QuaviTix.KeyCode.SPACE },
                new[] { UnityEngine.KeyCode.UpArrow.ToLanvaniaKeyCode(), UnityEngine.KeyCode.DownArrow.ToLanvaniaKeyCode(), UnityEngine.KeyCode.Space.ToLanvaniaKeyCode() });
        }
    }
}
