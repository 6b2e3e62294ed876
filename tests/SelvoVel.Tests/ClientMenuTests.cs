using System;
using System.Reflection;
using Lanvania.Automation.TestAutomation;
using QuaviTix;
using Uniject;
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
        /// What a test types on the automation's keyboard reaches the text input that has the focus
        /// (the login's fields, which Test_Initial types into).
        /// </summary>
        [Fact]
        public void ATextInputWithTheFocusTakesWhatATestTypes()
        {
            var container = Program.LoadScene("http://localhost/?activity=AutomationClientMenu&dataset=0").GetComponent<CompositionRoot>().Container;
            var controller = container.Resolve<IKeyboardControllerFactory>().Create();
            string typed = null;
            controller.InputChanged += (sender, args) => typed = args.InputText;
            controller.Enable();
            controller.SetFocus(true);

            ((IAutomationKeyboard)container.Resolve<IKeyboard>()).SetString("ana");

            Assert.Equal("ana", typed);
        }

        /// <summary>
        /// A run starts clean: a click the last test left under way (a press with no sprite, which no
        /// release clears) does not hold up the next run, and the test's own step counter is at zero
        /// whatever the test before it left there (Test_Newsbreak posts its result when it goes 0, 1, 2).
        /// </summary>
        [Fact]
        public void ARunStartsWithNoClickUnderWayAndItsStepCounterAtZero()
        {
            var container = Program.LoadScene("http://localhost/?activity=AutomationClientMenu&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            for (var frame = 0; !(stateManager.Activity is AutomationClientMenu.AutomationClientMenu); frame++)
            {
                Assert.True(frame < 300, "The client menu did not start within 300 frames");
                Program.RunFrame();
            }
            var automation = container.Resolve<Lanvania.Automation.IAutomation>();
            automation.Controller.ClickOnPoint(new Point(1, 1));
            automation.Controller.ReleaseMouseButton();
            automation.State = 3;

            automation.SetupAutomation((Activity)stateManager.Activity, false);

            Assert.False(automation.Controller.IsProcessingClick);
            Assert.False(automation.Controller.IsMouseButtonPressed());
            Assert.Equal(0, automation.State);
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
