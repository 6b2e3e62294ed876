using System;
using System.Reflection;
using UnityEngine;
using UnityPlayer;
using ValneRex.Manager;
using ValneRex.Sprites;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The lab client's menu as the player starts it. The test leaves an empty scene.
    /// </summary>
    public class ClientMenuTests : IDisposable
    {
        /// <summary>
        /// The client menu's texts go with it, so that none lies over the test it starts.
        /// </summary>
        [Fact]
        public void TheClientMenusTextsGoWhenItEnds()
        {
            var field = typeof(AutomationClientMenu.AutomationClientMenu).GetField("_client", BindingFlags.Instance | BindingFlags.NonPublic);
            var container = Program.LoadScene("http://localhost/?activity=AutomationClientMenu&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            for (var frame = 0; !(stateManager.Activity is AutomationClientMenu.AutomationClientMenu && field.GetValue(stateManager.Activity) != null); frame++)
            {
                Assert.True(frame < 300, "The client menu made no texts within 300 frames");
                Program.RunFrame();
            }
            var menu = (Activity)stateManager.Activity;
            var client = (IText)field.GetValue(menu);

            // As ActivityContainer ends it.
            menu.Dispose();

            Assert.True(client.IsDisposed);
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
    }
}
