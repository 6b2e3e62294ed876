using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using QuaviTix;
using SelvoVel.FluentReader;
using ValneRex.Enum;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class FluentReaderTests
    {
        private static readonly FieldInfo CurrentModule = typeof(FluentReader.FluentReader).GetField("_currModule", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly ActivityHost _host;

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
            using (var activity = _host.Start("FluentReader", 1))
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
            }
        }

        private void Click(ISprite sprite)
        {
            _host.Click(new Point(sprite.ScreenX + sprite.Width / 2, sprite.ScreenY + sprite.Height / 2));
        }
    }
}
