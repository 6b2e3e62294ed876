/*
 * Each test runs the whole program in the test process. xUnit builds a new instance for each test,
 * so every test gets a fresh ProgramServers with the roster from the constructor.
 * StartOnTheLoginScreen loads the scene and fills _container and _stateManager. The tests then
 * press on screen through Program.Click and Program.Type and run frames until a condition holds.
 * They assert on the servers' recorded Calls strings, the login screen's error text and the state
 * manager. Dispose undoes what a test leaves behind in preferences, the scene, static session
 * variables and the servers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanvania.Framework;
using Lanvania.Framework.ServerCommunication;
using Servers;
using UnityEngine;
using UnityEngine.StandIn;
using Program = UnityPlayer.Program;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Static;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The program started without a launch URL, as the player starts it, with the servers' stand-in
    /// on loopback that its settings point at: the login screen (Initial), a student's session and
    /// its end. Each test leaves an empty scene and no session.
    /// </summary>
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Thirty seconds of frames.
        /// </summary>
        private const int MaxFrames = 900;
        /// <summary>
        /// This is the state of the Initial activity while it shows its login form.
        /// StartOnTheLoginScreen waits for it, and the refused-login tests assert that the activity
        /// is still in it.
        /// </summary>
        private const int LoginScreenState = 5;

        private readonly ProgramServers _servers;
        /// <summary>
        /// _stateManager and _container stay null until StartOnTheLoginScreen runs, which is why
        /// Dispose reaches the container through ?.
        /// </summary>
        private IStateManager _stateManager;
        private DiContainer _container;

        public LoginTests()
        {
            // Ana has a two-step sequence, so her first next and her completion can both be
            // checked. Ben has no step, so his session goes straight to EndOfSession. Olena's
            // first language, Ukrainian, is the one the cloud test needs.
            var ana = new RosterStudent { UserName = "ana", Password = "tiger", StudentName = "Ana Ruiz", FirstLanguage = "Spanish", SessionMinutes = 30 };
            ana.Sequence.Add(new SequenceStep { Activity = "EndOfProduct", DataSet = 0 });
            ana.Sequence.Add(new SequenceStep { Activity = "CongratulationsScreen", DataSet = 0 });
            var roster = new Roster
            {
                Students = new List<RosterStudent> { ana, new RosterStudent { UserName = "ben", Password = "river", StudentName = "Ben Okafor", FirstLanguage = "English" },
                    new RosterStudent { UserName = "olena", Password = "birch", StudentName = "Olena Koval", FirstLanguage = "Ukrainian" } },
                Teachers = new List<RosterUser> { new RosterUser { UserName = "mr.lee", Password = "apple" } },
                SiteCode = "lab"
            };
            // The servers are started, and their client settings are written into
            // Application.persistentDataPath, before any test loads the scene that reads them.
            _servers = new ProgramServers(roster);
            _servers.Start();
            _servers.WriteClientSettings(Application.persistentDataPath);
        }

        [Fact]
        public void AStudentGetsTheSequenceFromTheServerAndEachCompletionIsReported()
        {
            LogIn("ana", "tiger");
            // Waiting for an interaction past 1 means EndOfProduct has begun running, not just
            // loaded, before the server call is checked.
            RunUntil(() => IsRunning("EndOfProduct") && _stateManager.Interaction > 1);
            Assert.Contains("engine: ana next EndOfProduct (data set 0)", _servers.Calls);

            // EndOfProduct ends with its flashing Check button, the nav bar's LetsGo.
            Program.Click("501 546");
            RunUntil(() => IsRunning("CongratulationsScreen"));

            // The completion report names both the activity just finished and the next one, which
            // shows the server chose CongratulationsScreen after the completion.
            Assert.Contains("engine: ana completed EndOfProduct (data set 0), next CongratulationsScreen (data set 0)", _servers.Calls);
        }

        [Fact]
        public void TheEndOfTheSessionReachesEndOfSession()
        {
            // Ben's session has no activity left.
            LogIn("ben", "river");
            RunUntil(() => IsRunning("EndOfSession"));

            Assert.Contains("engine: ben next EndOfSession (data set 0)", _servers.Calls);
        }

        [Fact]
        public void AWrongPasswordShowsTheLoginErrorAndStaysOnTheLoginScreen()
        {
            LogIn("ana", "lion");
            // The test first waits for the server to record the refusal and only then for the
            // error text, so the text it reads is the one that answers this login.
            RunUntil(() => _servers.Calls.Any(x => x.StartsWith("engine: login ana refused", StringComparison.Ordinal)));
            var initial = (Initial.Initial)_stateManager.Activity;
            RunUntil(() => initial.test_ErrorText.GetText().Length > 0);
            // Thirty more frames pass before the asserts, so a late move away from the login
            // screen would still be caught.
            Frames(30);

            Assert.Equal("The user name or password is not correct. Please try again.", initial.test_ErrorText.GetText());
            Assert.Same(initial, _stateManager.Activity);
            Assert.Equal(LoginScreenState, _stateManager.State);
        }

        [Fact]
        public void ARefusedDemoCodeKeepsTheDemoClosed()
        {
            // A name of "@" and a code asks the demo authorizer to open the demo on this device.
            LogIn("@OPEN2DAY", "x");
            RunUntil(() => _servers.Calls.Any(x => x.StartsWith("demo authorizer:", StringComparison.Ordinal)));
            var initial = (Initial.Initial)_stateManager.Activity;
            RunUntil(() => initial.test_ErrorText.GetText().Length > 0);

            Assert.Contains("demo authorizer: code \"OPEN2DAY\" refused", _servers.Calls);
            Assert.Equal("That demo code was not accepted.", initial.test_ErrorText.GetText());
            // The demo flag is read from the program's preferences to show that the refusal left
            // the demo inactive.
            Assert.False(_container.Resolve<IPreferences>().GetBoolean("DemoActivated"));
            Assert.Equal(LoginScreenState, _stateManager.State);
        }

        [Fact]
        public void ACloudStudentWhoseFirstLanguageTheProgramDoesNotHaveLogsIn()
        {
            // This test doesn't use the form. It only needs the program's container, from which it
            // builds a CloudLogin by hand with every service but the client id.
            StartOnTheLoginScreen();
            var preferences = _container.Resolve<IPreferences>();
            // The site code's environment is reached over http, through the program's web proxy (the servers' stand-in).
            preferences.SetString(PreferenceKeys.CloudSiteCode, "lab@dev_http");
            // This player's platform has no cloud client id; the login takes the editor's.
            var cloudLogin = new CloudLogin(_container.Resolve<IRestClientFactory>(), _container.Resolve<ISessionData>(), preferences,
                _container.Resolve<ICloudUrlProvider>(), new EditorClientId(), _container.Resolve<IOAuthTokenInfo>(),
                _container.Resolve<IDynamicDataProvider>(), _container.Resolve<ISessionTimes>(), _container.Resolve<ICloudSiteCodeProvider>());

            // The cloud's student details name Ukrainian, which is not one of the program's languages.
            var login = cloudLogin.Login("olena", "birch", LoginType.Student);
            // IsCompleted is polled between frames instead of blocking on Result, so the program
            // keeps running frames while the login completes.
            RunUntil(() => login.IsCompleted);

            Assert.Contains("cloud: details of olena", _servers.Calls);
            Assert.True(login.Result.Success);
            Assert.Equal(LoginType.Student, login.Result.LoginType);
        }

        public void Dispose()
        {
            // The cloud site code is a preference that the cloud test sets, so it is removed to
            // keep later tests off the cloud path. The ?. skips this when no scene was ever
            // loaded.
            _container?.Resolve<IPreferences>().DeleteKey(PreferenceKeys.CloudSiteCode);
            // Only root objects are destroyed, since destroying a root takes its children with it.
            // The null check passes over entries whose root was destroyed earlier in this loop.
            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform != null && transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
            // Persistent is static and outlives the scene, so this entry would otherwise carry
            // into the next test.
            Persistent.SessionVariables.Remove("StartStudentResponse");
            _servers.Dispose();
        }

        /// <summary>
        /// Starts the program without a URL, waits for the login screen and types the name and the
        /// password into its fields, the password with Enter.
        /// </summary>
        private void LogIn(string userName, string password)
        {
            // Clicks the middle of each field to focus it before typing, so the name and the
            // password go into their own fields in that order.
            StartOnTheLoginScreen();

            var initial = (Initial.Initial)_stateManager.Activity;
            Click(initial.test_UsernameTextInput.ParentSprite.ScreenRect);
            Program.Type(userName);
            Click(initial.test_PasswordTextInput.ParentSprite.ScreenRect);
            Program.Type(password);
        }

        private void StartOnTheLoginScreen()
        {
            // An empty absolute URL starts the program as if launched without one. NextActivity
            // and DataSet then make Initial, data set 0, the first activity the scene runs.
            PlayerLoop.SetAbsoluteUrl(string.Empty);
            Persistent.NextActivity = "Initial";
            Persistent.DataSet = 0;
            // LoadScene returns an object carrying the CompositionRoot, whose Zenject container
            // gives every service the tests resolve.
            _container = Program.LoadScene(null).GetComponent<CompositionRoot>().Container;
            _stateManager = _container.Resolve<IStateManager>();
            RunUntil(() => IsRunning("Initial") && _stateManager.State == LoginScreenState && _stateManager.Interaction > 5);
        }

        /// <summary>
        /// Supplies a fixed id and secret to CloudLogin, because this player's platform has no
        /// client id of its own.
        /// </summary>
        private class EditorClientId : ICloudClientIdProvider
        {
            public string Id
            {
                get { return "UnityEditor"; }
            }

            public string Secret
            {
                get { return "EDITOR_CLIENT_SECRET"; }
            }
        }

        private static void Click(QuaviTix.Rect rect)
        {
            // Sends the middle of the rectangle as "x y", formatted with the invariant culture so
            // the string doesn't change with the machine's culture. A rectangle at (100, 200), 80
            // wide and 40 high, gives "140 220".
            Program.Click(string.Format(CultureInfo.InvariantCulture, "{0} {1}", rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
        }

        private bool IsRunning(string activityName)
        {
            // Requiring a state above 0 means an activity that is loaded but hasn't started its
            // first state doesn't count as running.
            return _stateManager.Activity != null && _stateManager.Activity.ActivityName == activityName && _stateManager.State > 0;
        }

        private static void Frames(int count)
        {
            for (var frame = 0; frame < count; frame++)
            {
                Program.RunFrame();
            }
        }

        /// <summary>
        /// The condition is checked before each frame, so one that already holds costs no frame.
        /// After 900 frames (thirty seconds) without it, the assert fails instead of looping
        /// forever.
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
