using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityPlayer;
using ValneRex.Framework;
using ValneRex.Manager;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The 3D activities as the player starts them. Their Unity scenes are not here: a scene loads
    /// empty, and each activity goes as far as its own code goes without it. Each test leaves an
    /// empty scene.
    /// </summary>
    public class Activity3DStartTests : IDisposable
    {
        /// <summary>
        /// Twenty seconds of frames: an Activity3D waits ten seconds for its scene.
        /// </summary>
        private const int MaxFrames = 600;

        private readonly StringWriter _errors = new StringWriter();
        private readonly TextWriter _standardError = Console.Error;

        public Activity3DStartTests()
        {
            Console.SetError(_errors);
        }

        /// <summary>
        /// From its launch URL the activity reaches the state after its intro (AvatarCustomization
        /// its wait for the scene, and past the wait's ten seconds; Sandbox, the 2D reward game,
        /// ends into the reward screen of the bits it awarded).
        /// </summary>
        [Theory]
        [InlineData("VocabDash", 0, "VocabDash", 3, 0)]
        [InlineData("VocabularioDeLecturaPractica", 0, "VocabularioDeLecturaPractica", 6, 0)]
        [InlineData("ListeningWithAPurpose", 1, "ListeningWithAPurpose", 2, 0)]
        [InlineData("MouseTutorial", 1, "MouseTutorial", 100, 0)]
        [InlineData("MouseTutorial", 0, "MouseTutorial", 9000, 0)]
        [InlineData("AvatarCustomization", 0, "AvatarCustomization", 32164, 2)]
        [InlineData("DeLoreanLessonSelection", 0, "DeLoreanLessonSelection", 200, 3)]
        [InlineData("Sandbox", 0, "Sandbox", -9999, 0)]
        public void ItStartsFromItsUrlAndGoesPastItsIntro(string activity, int dataSet, string runningActivity, int state, int interaction)
        {
            var stateManager = Start(activity, dataSet);

            RunUntil(() => IsRunning(stateManager, runningActivity) && stateManager.State == state && stateManager.Interaction >= interaction);
        }

        /// <summary>
        /// The reward games and world scenes that are only their scene load it, empty, without an
        /// error, and wait in their first state for the scene to end them.
        /// </summary>
        [Theory]
        [InlineData("JungleHabitat", 2)]
        [InlineData("Sandbox3D", 2)]
        [InlineData("MazelCannon", 1)]
        [InlineData("MazelCoaster", 1)]
        [InlineData("CaveMcKell", 2)]
        [InlineData("FishermansWharf", 2)]
        [InlineData("LighthouseShore", 2)]
        [InlineData("Ruins", 2)]
        [InlineData("ShipwreckCove", 2)]
        [InlineData("VolcanoRidge", 2)]
        [InlineData("VolcanoVista", 2)]
        [InlineData("WaterfallCity", 2)]
        [InlineData("Western", 2)]
        [InlineData("WindmillValley", 2)]
        public void ASceneOnlyActivityLoadsItsSceneEmptyAndWaits(string activity, int waitingInteraction)
        {
            var stateManager = Start(activity, 0);

            RunUntil(() => IsRunning(stateManager, activity) && stateManager.State == 1 && stateManager.Interaction == waitingInteraction);
            Program.RunFrame();

            Assert.Equal(waitingInteraction, stateManager.Interaction);
            Assert.DoesNotContain(" threw in ", _errors.ToString());
        }

        /// <summary>
        /// A reward visit: the orchestrators load the chosen reward by its name.
        /// </summary>
        [Theory]
        [InlineData(RewardSelection.AvatarCustomization, 1)]
        [InlineData(RewardSelection.JungleHabitat, 1)]
        [InlineData(RewardSelection.MouseTutorial, 9000)]
        [InlineData(RewardSelection.MazelCannon, 1)]
        [InlineData(RewardSelection.MazelCoaster, 1)]
        public void ARewardGameStartsAsTheOrchestratorStartsAVisit(RewardSelection reward, int state)
        {
            var stateManager = Start("EndOfProduct", 0);
            RunUntil(() => IsRunning(stateManager, "EndOfProduct"));

            _container.Resolve<IActivityLoader>().GetNextActivity(reward.ToString());

            RunUntil(() => IsRunning(stateManager, reward.ToString()) && stateManager.State == state);
        }

        /// <summary>
        /// The unit sequence gives the lesson selection its missions as activity-specific data.
        /// </summary>
        [Fact]
        public void DeLoreanLessonSelectionShowsTheMissionsTheSequenceGives()
        {
            var stateManager = Start("EndOfProduct", 0);
            RunUntil(() => IsRunning(stateManager, "EndOfProduct"));

            var missionData = new Dictionary<string, string>
            {
                { "missionData", "[{\"Identifier\":\"7f1c2d9e-0b1a-4c55-9d0e-3a2b4c5d6e7f\",\"State\":0,\"UiMetadata\":\"{\\\"Zone\\\":\\\"FishermansWharf\\\",\\\"MissionSelectionData\\\":{\\\"ThemeIcon\\\":\\\"ThemeIcon_Helping_others\\\",\\\"ThemeTitle\\\":\\\"Helping Others\\\",\\\"ReadingGraphics\\\":[],\\\"MissionItemName\\\":\\\"The Lighthouse Lamp\\\"}}\"}]" }
            };
            _container.Resolve<IActivityLoader>().GetNextActivity("DeLoreanLessonSelection", 0, false, missionData);

            RunUntil(() => IsRunning(stateManager, "DeLoreanLessonSelection") && stateManager.State == 200 && stateManager.Interaction >= 3);
            Assert.DoesNotContain(" threw in ", _errors.ToString());
        }

        public void Dispose()
        {
            Console.SetError(_standardError);
            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform != null && transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
        }

        private DiContainer _container;

        private IStateManager Start(string activity, int dataSet)
        {
            _container = Program.LoadScene(string.Format("http://localhost/?activity={0}&dataset={1}", activity, dataSet)).GetComponent<CompositionRoot>().Container;
            return _container.Resolve<IStateManager>();
        }

        private static bool IsRunning(IStateManager stateManager, string activityName)
        {
            return stateManager.Activity != null && stateManager.Activity.ActivityName == activityName;
        }

        private void RunUntil(Func<bool> condition)
        {
            for (var frame = 0; !condition(); frame++)
            {
                Assert.True(frame < MaxFrames, "The condition did not hold within " + MaxFrames + " frames:\n" + _errors);
                Program.RunFrame();
            }
        }
    }
}
