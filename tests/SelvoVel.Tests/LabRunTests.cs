using System;
using System.Linq;
using System.Reflection;
using LabServer;
using Program = UnityPlayer.Program;
using Lanvania.Automation;
using UnityEngine;
using UnityPlayer;
using ValneRex.Manager;
using ValneRex.Static;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The activities' own tests run as the lab runs them: the lab server stand-in on loopback
    /// hands its job to the player started on AutomationClientMenu, which registers, takes the job,
    /// runs the Test_ activity and posts its result. Each run leaves an empty scene.
    /// </summary>
    public class LabRunTests : IDisposable
    {
        /// <summary>
        /// Seven minutes of the player's frames: a run's time-out and the client menu's own steps.
        /// </summary>
        private const int MaxFrames = 12600;

        private IStateManager _stateManager;
        private IAutomation _automation;

        [Theory]
        // The activities built with the start. BuildAMonster's and LetterShapesAndSounds'
        // datasets count from 1.
        [InlineData("Test_EndOfProduct", 0)]
        [InlineData("Test_CongratulationsScreen", 0)]
        [InlineData("Test_BuildAMonster", 1)]
        [InlineData("Test_LetterShapesAndSounds", 1)]
        // The English activities St-Y.
        [InlineData("Test_SyllableFun", 0)]
        // The English activities A-I whose tests pass in Default mode. AnimatedEverydayWords'
        // data sets count from 1, CreateAComic's are 3, 6, 9, ...
        [InlineData("Test_AlphabetAction", 0)]
        [InlineData("Test_AnimatedEverydayWords", 1)]
        [InlineData("Test_BeARecordingArtist", 0)]
        [InlineData("Test_BouncyBlends", 0)]
        [InlineData("Test_CreateAComic", 3)]
        [InlineData("Test_DiscoverSimilarSounds", 0)]
        // The Spanish activities A (the quickest; the others that pass are run by the lab command).
        [InlineData("Test_AConjugarIntroduccion", 0)]
        [InlineData("Test_ALeer", 0)]
        [InlineData("Test_FiccionYNoFiccionIntroduccion", 0)]
        // The Spanish activities B whose test passes in Default mode well within a minute
        // (the others' tests act only in the modes their [AutomationMode] attributes name).
        [InlineData("Test_MapaDelCuentoIntroduccion", 0)]
        [InlineData("Test_NotitasEducativas", 0)]
        // The English activities I-N whose tests pass in Default mode well within a minute.
        [InlineData("Test_JazzChants", 0)]
        // The English activities N-Sp whose tests pass in well under a minute.
        [InlineData("Test_CompoundBreakdown", 0)]
        [InlineData("Test_ProveThePoint", 0)]
        public void TheActivityPassesItsTestInDefaultMode(string test, int dataset)
        {
            var result = Run(new LabJob(test, dataset));

            Assert.True(result.Passed, result.ToString());
        }

        [Fact]
        public void ACheckpointNeverReachedFailsTheRunAndIsNamedInTheResult()
        {
            var result = Run(new LabJob("Test_EndOfProduct"), activity =>
            {
                if (!_automation.Flow.ContainsKey("7.0"))
                {
                    _automation.Flow.Add("7.0", false);
                }
            });

            Assert.False(result.Passed);
            Assert.Equal(new[] { "7.0" }, result.Unreached);
        }

        [Fact]
        public void AnExceptionInTheActivityFailsTheRun()
        {
            // The congratulations video is gone when the activity comes to play it.
            var video = typeof(CongratulationsScreen.CongratulationsScreen).GetField("_congratsVideo", BindingFlags.Instance | BindingFlags.NonPublic);
            var result = Run(new LabJob("Test_CongratulationsScreen"), activity =>
            {
                if (_stateManager.Interaction == 1)
                {
                    video.SetValue(activity, null);
                }
            });

            Assert.False(result.Passed);
            Assert.Contains("NullReferenceException", result.Errors);
            Assert.Empty(result.Unreached);
        }

        /// <summary>
        /// The sequence test logs in as the lab's student and runs the session the server hands out
        /// (lab-students.json); each test activity's result goes into the history, and the one
        /// result is posted at the end the server names (TestSequence with "Test" = "end"), which
        /// ends the session.
        /// </summary>
        [Fact]
        public void TheSequenceTestRunsTheSessionAndPostsOneResultAtItsEnd()
        {
            var history = new string[0];
            var result = Run(new LabJob("TestSequence"), activity =>
            {
                if (_automation.GetHistory.Count > 0)
                {
                    history = _automation.GetHistory.ToArray();
                }
            });

            Assert.True(result.Passed, result.ToString());
            Assert.Equal(new[]
            {
                "TestSequence,0,Default",
                "Test_Initial,0,CorrectAnswersTest Passed",
                "Test_EndOfProduct,0,CorrectAnswersTest Passed",
                "Test_CongratulationsScreen,0,CorrectAnswersTest Passed"
            }, history);
            // The end ends the student's session too.
            RunUntil(() => !Persistent.SessionVariables.ContainsKey("StartStudentResponse"));
        }

        /// <summary>
        /// The cloud sequence test gets the lab's script too; with a wrong password in its job the
        /// refused login ends the run through TestSequence's end, which fails it.
        /// </summary>
        [Fact]
        public void ARefusedLoginFailsTheSequenceTest()
        {
            var result = Run(new LabJob("TestSequence__Cloud", 0, "Default", "password=wrong"));

            Assert.False(result.Passed);
            Assert.False(result.TimedOut);
        }

        [Fact]
        public void TheTimeOutEndsTheTestAndFailsIt()
        {
            var result = Run(new LabJob("Test_EndOfProduct"), timeoutMinutes: 0);

            Assert.False(result.Passed);
            Assert.True(result.TimedOut);
            RunUntil(() => _stateManager.Activity != null && _stateManager.Activity.ActivityName == "AutomationClientMenu");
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

        /// <summary>
        /// Runs the job through the lab and the player and returns its result. While the job's
        /// test activity runs, duringTest is given it once a frame.
        /// </summary>
        private LabResult Run(LabJob job, Action<Activity> duringTest = null, int timeoutMinutes = 5)
        {
            using (var lab = new Lab(new[] { job }, timeoutMinutes))
            {
                lab.Start();
                lab.WriteClientSettings(Application.persistentDataPath);
                var container = Program.LoadScene("http://localhost/?activity=AutomationClientMenu&dataset=0").GetComponent<CompositionRoot>().Container;
                _stateManager = container.Resolve<IStateManager>();
                _automation = container.Resolve<IAutomation>();

                RunUntil(() =>
                {
                    var activity = _stateManager.Activity as Activity;
                    if (duringTest != null && activity != null && activity.ActivityName == job.Test && _stateManager.State > 0)
                    {
                        duringTest(activity);
                    }
                    return lab.Done;
                });
                return lab.Results.Single();
            }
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
