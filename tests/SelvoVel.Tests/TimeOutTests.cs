using System;
using System.Collections.Generic;
using UnityEngine;
using UnityPlayer;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The idle time-out as the player runs it: CongratulationsScreen waits for input in its Finish
    /// state (2) after its Let's Go instruction. A time-out is made due at once with the time-out
    /// manager's own FakeTimeOut instead of waiting its fifteen seconds. Each test leaves an empty
    /// scene.
    /// </summary>
    public class TimeOutTests : IDisposable
    {
        private const int MaxFrames = 300;
        private const int Finish = 2;

        private IStateManager _stateManager;
        private ITimeOutManager _timeOutManager;

        [Fact]
        public void AnIdleWaitReplaysTheLastInstructionAndFromTheThirdShowsTheTeacherScreen()
        {
            var container = Load();
            var audioManager = container.Resolve<IAudioManager>();
            var teacherScreenPressed = 0;
            _timeOutManager.TimeOutScreenClicked += (s, e) => teacherScreenPressed++;
            var replays = new List<AudioSequence>();
            audioManager.AudioSequenceStarted += (s, e) =>
            {
                if (e.AudioSequencePlayingMode == AudioSequencePlayingMode.TimeOut)
                {
                    replays.Add(e.AudioSequence);
                }
            };

            TimeOut();
            TimeOut();
            Assert.Equal(new[] { audioManager.GetLastInstruction(), audioManager.GetLastInstruction() }, replays);

            TimeOut();
            Assert.Equal(2, replays.Count);

            // The teacher time-out screen covers the stage; a press on it closes it and replays.
            Program.Click("400 300");
            Assert.Equal(1, teacherScreenPressed);
            Assert.Equal(3, replays.Count);
        }

        /// <summary>
        /// The first activity ends behind its teacher time-out screen, its time-out running.
        /// </summary>
        [Fact]
        public void TheTimeOutEndsWithTheActivityAndTheNextOneTimesOutAfresh()
        {
            Load();
            TimeOut();
            TimeOut();
            TimeOut();
            var first = _stateManager.Activity;
            ((Activity)first).LetsGo("CongratulationsScreen");
            RunUntil(() => _stateManager.Activity != first && WaitsForInput());
            var timedOut = new List<int>();
            _timeOutManager.TimedOut += (s, e) => timedOut.Add(e.Times);
            var teacherScreenPressed = 0;
            _timeOutManager.TimeOutScreenClicked += (s, e) => teacherScreenPressed++;

            TimeOut();
            Program.Click("400 300");

            Assert.Equal(new[] { 1 }, timedOut);
            Assert.Equal(0, teacherScreenPressed);
        }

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

        private DiContainer Load()
        {
            var container = Program.LoadScene("http://localhost/?activity=CongratulationsScreen&dataset=0").GetComponent<CompositionRoot>().Container;
            _stateManager = container.Resolve<IStateManager>();
            RunUntil(() => _stateManager.Activity != null);
            // Made with the activities, once the global media has loaded.
            _timeOutManager = container.Resolve<ITimeOutManager>();
            RunUntil(WaitsForInput);
            return container;
        }

        private bool WaitsForInput()
        {
            return _stateManager.Activity != null && _stateManager.State == Finish && _timeOutManager.IsStarted();
        }

        /// <summary>
        /// Once no instruction holds the time-out back, makes it due and runs the frame it fires in.
        /// </summary>
        private void TimeOut()
        {
            RunUntil(() => !_timeOutManager.IsPaused());
            _timeOutManager.FakeTimeOut();
            Program.RunFrame();
        }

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
