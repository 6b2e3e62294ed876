using System;
using QuaviTix;
using UnityEngine;
using UnityPlayer;
using ValneRex.Manager;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The automation's clicks in the lab client as the player starts it. The test leaves an empty
    /// scene.
    /// </summary>
    public class AutomationClickTests : IDisposable
    {
        /// <summary>
        /// A click on a sprite whose press never reaches it (hidden, with the shown one at its place
        /// pressed: Test_AnswerOnYourOwn presses the book's spread background on its title page)
        /// ends with its release, so the test's next click is a press again.
        /// </summary>
        [Fact]
        public void AClickOnASpriteThePressMissesEndsWithItsRelease()
        {
            var container = Program.LoadScene("http://localhost/?activity=AutomationClientMenu&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            for (var frame = 0; !(stateManager.Activity is AutomationClientMenu.AutomationClientMenu); frame++)
            {
                Assert.True(frame < 300, "The client menu did not start within 300 frames");
                Program.RunFrame();
            }
            var activity = (Activity)stateManager.Activity;
            var shown = activity.InitializeGraphic("endpage");
            var hidden = activity.InitializeGraphic("book");
            shown.Location = hidden.Location = new Point(300, 17);
            shown.ZIndex = hidden.ZIndex = 1000;
            hidden.Visible = false;
            shown.Enable();
            hidden.Enable();
            activity.EnableUserInput();
            var pressed = 0;
            shown.Pressed += (s, e) => pressed++;
            var controller = container.Resolve<Lanvania.Automation.IAutomation>().Controller;

            controller.ClickOnSprite(hidden, true);
            Program.RunFrame();
            controller.ReleaseMouseButton();
            Program.RunFrame();

            Assert.Equal(1, pressed);
            Assert.False(controller.IsProcessingClick);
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
