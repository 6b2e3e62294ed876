using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using QuaviTix;
using SelvoVel.FluentReader;
using Uniject.Impl;
using UnityEngine;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class FluentReaderTests
    {
        private static readonly FieldInfo CurrentModule = typeof(FluentReader.FluentReader).GetField("_currModule", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly ActivityHost _host;
        private UnityInputController _controller;

        public FluentReaderTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// FluentReader runs the chain of modules of its activity file, with the data set's passage:
        /// the splash, the passage, the envelope, the video, the record button, the minute of
        /// reading (skipped as the util bar's Retry skips a wait), its playback and the Let's Go
        /// button, which ends it.
        /// </summary>
        [Fact]
        public void TheModuleChainRunsFromTheSplashToTheEnd()
        {
            _host.Run("FluentReader", 1, activity =>
            {
                var seen = new List<string>();
                var ended = 0;
                activity.Ended += (s, e) => ended++;
                var end = DateTime.Now.AddSeconds(30);
                while (ended == 0 && DateTime.Now < end)
                {
                    var module = (IAutomationActivityModule)CurrentModule.GetValue(activity);
                    var id = module == null ? null : module.ModuleID;
                    if (id != null && (seen.Count == 0 || seen[seen.Count - 1] != id))
                    {
                        seen.Add(id);
                    }

                    if (id == "m_PressEnvelopeBtn" || id == "m_PressRecordBtn")
                    {
                        Click(module.Clickables["Button"]);
                    }
                    else if (id == "m_RecordReading")
                    {
                        activity.StateManager.Interrupt();
                    }
                    else if (id == "m_ActivityEnd")
                    {
                        Click(activity.NavBar.GetButtonSprite(NavBarButton.LetsGo));
                    }
                    _host.Frames(1);
                    Thread.Sleep(5);
                }

                Assert.Equal(new[] { "m_SplashScreen", "m_DisplayPassage", "m_PressEnvelopeBtn", "m_PlayVideo", "m_PressRecordBtn", "m_RecordReading", "m_PlayRecording", "m_ShowLetsGoBtn", "m_ActivityEnd" }, seen);
                Assert.Equal(1, ended);
            });
        }

        /// <summary>
        /// A button module given a timeout connection but no timeout interval (0, as made) has no
        /// timeout: the envelope waits for its press and does not go on by the timeout.
        /// </summary>
        [Fact]
        public void AButtonWithNoTimeoutIntervalWaitsForItsPress()
        {
            _host.Run("FluentReader", 1, activity =>
            {
                IAutomationActivityModule module = null;
                _host.RunUntil(() => (module = (IAutomationActivityModule)CurrentModule.GetValue(activity)) != null && module.ModuleID == "m_PressEnvelopeBtn");
                module.GetType().GetProperty("ButtonTimeoutInterval").SetValue(module, 0);
                module.Connections["OnButtonTimeout"] = module.Connections["OnButtonPressed"];
                _host.RunUntil(() => module.Done, 5);

                Assert.False(module.Done);
            });
        }

        /// <summary>
        /// A press that no sprite took, let go of and made again within one frame by the
        /// automation (Test_FluentReader's first click falls before the envelope is shown, and it
        /// lets go and clicks the envelope in one step), begins anew on the sprite under it.
        /// </summary>
        [Fact]
        public void APressMadeAgainInOneFrameAfterNoSpriteTookItBeginsOnTheSpriteUnderIt()
        {
            var pressed = 0;
            WithAutomationInput((input, envelope) =>
            {
                envelope.Pressed += (s, e) => pressed++;
                // Right of the stage, where no sprite lies (other tests of the host leave theirs).
                Press(input, new Point(900, 400));
                Press(input, new Point(610, 110));
                Release(input);
            });

            Assert.Equal(1, pressed);
        }

        /// <summary>
        /// A press that a sprite took, let go of and made again within one frame by the automation
        /// (Test_MultiDecoder as it starts to drag a tile), stays that sprite's one press.
        /// </summary>
        [Fact]
        public void APressMadeAgainInOneFrameWhileASpriteHoldsItStaysItsPress()
        {
            var began = 0;
            var ended = 0;
            WithAutomationInput((input, tile) =>
            {
                tile.PressBegan += (s, e) => began++;
                tile.PressEnded += (s, e) => ended++;
                Press(input, new Point(610, 110));
                Press(input, new Point(612, 112));
                Release(input);
            });

            Assert.Equal(1, began);
            Assert.Equal(1, ended);
        }

        /// <summary>
        /// The automation's input, as a lab run binds it, through an input controller and manager
        /// of their own, over an enabled graphic at 600,100 (20 by 20).
        /// </summary>
        private void WithAutomationInput(Action<AutomationInput, IGraphic> act)
        {
            var gameObject = new GameObject("AutomationInputController");
            using (var activity = _host.Start("EndOfProduct"))
            {
                var graphic = activity.InitializeGraphic("Graphic");
                graphic.Location = new Point(600, 100);
                graphic.Enable();
                activity.EnableUserInput();
                _host.Frames(2);

                var container = Container;
                var input = new AutomationInput(new UnityInput(), new NoopLogger());
                _controller = new UnityInputController(new UnityGameObject(gameObject, new UnityComponentProvider(container), false), input);
                using (new InputManager(_controller, container.Resolve<ILayoutManager>(), container.Resolve<ITime>()))
                {
                    act(input, graphic);
                }
            }
            UnityEngine.Object.DestroyImmediate(gameObject);
        }

        /// <summary>
        /// Lets go of the press held (if any) and presses at the point, within one frame.
        /// </summary>
        private void Press(AutomationInput input, Point point)
        {
            if (input.GetMouseButton(0))
            {
                input.ReleaseMouseButton(0);
            }
            input.SetMousePosition(new Point(point.X * Screen.width / 800, Screen.height - point.Y * Screen.height / 600));
            input.PressMouseButton(0);
            _controller.OnUpdate();
        }

        private void Release(AutomationInput input)
        {
            input.ReleaseMouseButton(0);
            _controller.OnUpdate();
        }

        private static DiContainer Container
        {
            get { return GameObject.Find("InjectionRoot").GetComponent<CompositionRoot>().Container; }
        }

        private void Click(ISprite sprite)
        {
            _host.Click(new Point(sprite.ScreenX + sprite.Width / 2, sprite.ScreenY + sprite.Height / 2));
        }
    }
}
