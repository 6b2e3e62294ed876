/*
 * Tests run the real player from a launch URL. Program.LoadScene takes the query's activity,
 * dataset and optional activitydata, and the test pulls the Zenject container off the scene's
 * CompositionRoot to resolve IStateManager and NavBar. Frames advance only through RunUntil or
 * Program.RunFrame, and clicks go through Program.Click as screen coordinates. Static state
 * carries between tests, such as Persistent.NextActivity, the session variables and Console.Error,
 * so tests that change it put it back. Dispose then clears the scene.
 */
using System;
using System.Globalization;
using System.IO;
using QuaviTix.Tasks;
using SelvoVel;
using UnityEngine;
using UnityPlayer;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Static;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The program as the player starts it: the main scene from the launch URL, then frames. Each
    /// test leaves an empty scene.
    /// </summary>
    public class PlayerStartTests : IDisposable
    {
        /// <summary>
        /// Ten seconds of frames.
        /// </summary>
        private const int MaxFrames = 300;

        [Fact]
        public void EndOfProductRunsStateOneAndItsCheckButtonLoadsTheMenu()
        {
            var container = Program.LoadScene("http://localhost/?activity=EndOfProduct&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();

            // Waiting for state 1 of EndOfProduct means the Ended handler below attaches to that
            // activity, not to one that has not started yet.
            RunUntil(() => IsRunning(stateManager, "EndOfProduct") && stateManager.State == 1);
            // The nav bar is made once the global media has loaded.
            var navBar = container.Resolve<NavBar>();
            RunUntil(() => navBar.IsButtonEnabled(NavBarButton.LetsGo));
            var ended = 0;
            stateManager.Activity.Ended += (s, e) => ended++;

            var check = navBar.GetButtonSprite(NavBarButton.LetsGo).ScreenRect;
            // Program.Click takes "x y" as one string, and the invariant culture keeps '.' as the
            // decimal point; a rect at X 100 with Width 60 is clicked at x 130.
            Program.Click(string.Format(CultureInfo.InvariantCulture, "{0} {1}", check.X + check.Width / 2, check.Y + check.Height / 2));
            RunUntil(() => IsRunning(stateManager, "ActivityMenu"));

            // The handler was attached after the activity started, so this counts only the end
            // caused by the click.
            Assert.Equal(1, ended);
            Assert.Equal("ActivityMenu", Persistent.NextActivity);
        }

        [Fact]
        public void ASpriteMadeWhileAnActivityRunsGoesWithItAndTheNavBarStays()
        {
            var container = Program.LoadScene("http://localhost/?activity=EndOfProduct&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            RunUntil(() => IsRunning(stateManager, "EndOfProduct") && stateManager.State == 1);
            var navBar = container.Resolve<NavBar>();
            RunUntil(() => navBar.IsButtonEnabled(NavBarButton.LetsGo));
            // The rectangle is made while EndOfProduct runs, so it belongs to that activity and is
            // expected to be disposed at its end, unlike the nav bar's button.
            var leftOver = container.Resolve<IFactory>().RectangleFactory.Create(null);
            var check = navBar.GetButtonSprite(NavBarButton.LetsGo);
            Program.Click(string.Format(CultureInfo.InvariantCulture, "{0} {1}", check.ScreenX + check.Width / 2, check.ScreenY + check.Height / 2));
            RunUntil(() => IsRunning(stateManager, "ActivityMenu"));
            Assert.True(leftOver.IsDisposed);
            Assert.False(check.IsDisposed);
        }

        [Fact]
        public void ANameAFileGivesANavBarButtonReachesTheButtonOfItsJob()
        {
            var container = Program.LoadScene("http://localhost/?activity=EndOfProduct&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            RunUntil(() => IsRunning(stateManager, "EndOfProduct") && stateManager.State == 1);
            var navBar = container.Resolve<NavBar>();
            RunUntil(() => navBar.IsButtonEnabled(NavBarButton.LetsGo));
            var movedOn = 0;
            navBar.MoveOnButtonPressed += (s, e) => movedOn++;

            // TimeSeekers2 offers its move-on as PlayPause.
            navBar.EnableButton(NavBarButton.PlayPause);
            // After only PlayPause is enabled, the MoveOn sprite must be visible with the
            // NavBar_MoveOn art, and a press on it must raise MoveOnButtonPressed.
            var moveOn = navBar.GetButtonSprite(NavBarButton.MoveOn);
            Assert.True(moveOn.Visible);
            Assert.Equal("NavBar_MoveOn", moveOn.ButtonNormal.MediaName);
            Program.Click(string.Format(CultureInfo.InvariantCulture, "{0} {1}", moveOn.ScreenX + moveOn.Width / 2, moveOn.ScreenY + moveOn.Height / 2));
            // The press is read back after a frame, so the click is handled before movedOn is
            // checked.
            Program.RunFrame();
            Assert.Equal(1, movedOn);
        }

        [Fact]
        public void AnUnknownActivityInTheUrlFailsInActivityFactory()
        {
            var errors = new StringWriter();
            var standardError = Console.Error;
            // Errors are captured here to read the exception text, and the finally block restores
            // the stream even if RunUntil fails its assertion.
            Console.SetError(errors);
            try
            {
                Program.LoadScene("http://localhost/?activity=NoSuchActivity&dataset=0");
                RunUntil(() => errors.ToString().Contains("ArgumentException"));
            }
            finally
            {
                Console.SetError(standardError);
            }

            Assert.Contains("System.ArgumentException: Could not find activity 'NoSuchActivity' in activity list. It must be invalid", errors.ToString());
            // This checks that the stack trace points at ActivityFactory, not only that the
            // message matches.
            Assert.Contains("SelvoVel.ActivityFactory.", errors.ToString());
        }

        /// <summary>
        /// A templated activity whose data the launch URL names as a preview file starts once the
        /// file has come, a frame or more after it was asked for.
        /// </summary>
        [Fact]
        public void ATemplatedActivityStartsOnceItsPreviewDataHasCome()
        {
            var container = Program.LoadScene("http://localhost/?activity=SortCourt&dataset=0&activitydata=SortCourt.json").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            var retriever = new PreviewDataRetriever();
            // The rebind happens before any frame runs, so the activity's request for preview data
            // reaches this retriever.
            container.Rebind<IDataFileRetriever>().ToInstance(retriever);
            try
            {
                RunUntil(() => retriever.Asked);
                // One frame passes with the task still pending, so the activity must wait across
                // frames rather than get its data at once.
                Program.RunFrame();
                retriever.Data.SetResult(Resources.Load<TextAsset>("ActivityData/SortCourt").text);

                // SortCourt runs as its template.
                RunUntil(() => IsRunning(stateManager, "AssessmentTemplate") && stateManager.State == 1);
            }
            finally
            {
                // The session variable is removed in finally so later tests, which share
                // Persistent, do not start with this data file.
                Persistent.SessionVariables.Remove("ActivityDataFile");
            }
        }

        /// <summary>
        /// Destroys every root object the program made.
        /// </summary>
        public void Dispose()
        {
            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                // The array holds children as well as roots, so only roots are destroyed. A child
                // already destroyed with its root compares equal to null and is skipped.
                if (transform != null && transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
        }

        private static bool IsRunning(IStateManager stateManager, string activityName)
        {
            // Activity is null until the first activity has been made.
            return stateManager.Activity != null && stateManager.Activity.ActivityName == activityName;
        }

        /// <summary>
        /// Gives the preview file when the test completes it, as the media server's answer comes.
        /// </summary>
        private class PreviewDataRetriever : IDataFileRetriever
        {
            public readonly TaskCompletionSource<string> Data = new TaskCompletionSource<string>();

            public bool Asked { get; private set; }

            public Task<string> RetrievePreviewData(string filenameWithExtension)
            {
                // Asked is set before the pending task is returned, so RunUntil sees the request
                // while the task is still incomplete.
                Asked = true;
                return Data.Task;
            }
        }

        /// <summary>
        /// Runs the player's frames until the condition holds.
        /// </summary>
        private static void RunUntil(Func<bool> condition)
        {
            for (var frame = 0; !condition(); frame++)
            {
                // The limit is checked before each frame, so at most 300 frames run before the
                // test fails.
                Assert.True(frame < MaxFrames, "The condition did not hold within " + MaxFrames + " frames");
                Program.RunFrame();
            }
        }
    }
}
