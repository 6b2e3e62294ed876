using System;
using UnityEngine;
using UnityPlayer;
using ValneRex.Manager;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The Spanish menu as the player starts it from its launch URL. The test leaves an empty
    /// scene.
    /// </summary>
    public class SpanishActivityMenuTests : IDisposable
    {
        /// <summary>
        /// Ten seconds of frames.
        /// </summary>
        private const int MaxFrames = 300;

        /// <summary>
        /// The first tile of Resources/DynamicData/SpanishActivityMenu.json, SuperLaboratorioDeLetras
        /// (its visibility attribute names Preview, its product Espanol), at the grid's first spot.
        /// </summary>
        [Fact]
        public void AClickOnATileStartsItsActivity()
        {
            var container = Program.LoadScene("http://localhost/?activity=SpanishActivityMenu&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            // State 2 takes input once its tiles are built (interaction 6).
            RunUntil(() => IsRunning(stateManager, "SpanishActivityMenu") && stateManager.State == 2 && stateManager.Interaction > 6);

            Program.Click("150 100");
            RunUntil(() => IsRunning(stateManager, "SuperLaboratorioDeLetras") && stateManager.State == 1);

            Assert.Equal(1, stateManager.Activity.DataSet);
        }

        /// <summary>
        /// Destroys every root object the program made.
        /// </summary>
        public void Dispose()
        {
            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform != null && transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
        }

        private static bool IsRunning(IStateManager stateManager, string activityName)
        {
            return stateManager.Activity != null && stateManager.Activity.ActivityName == activityName;
        }

        /// <summary>
        /// Runs the player's frames until the condition holds.
        /// </summary>
        private static void RunUntil(Func<bool> condition)
        {
            for (var frame = 0; !condition(); frame++)
            {
                Assert.True(frame < MaxFrames, "The condition did not hold within " + MaxFrames + " frames");
                Program.RunFrame();
            }
        }
    }
}
