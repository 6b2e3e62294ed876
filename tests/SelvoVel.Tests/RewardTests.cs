using System;
using System.Globalization;
using Lanvania.Framework.ServerCommunication;
using SelvoVel.Framework;
using Uniject.Impl;
using UnityEngine;
using UnityPlayer;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The rewards as the player runs them: the reward screen at an activity's end, and the museum.
    /// Sandbox awards six bits and one orange bit worth 6003 and ends. Each test leaves an empty
    /// scene and the program's preferences as they were.
    /// </summary>
    public class RewardTests : IDisposable
    {
        /// <summary>
        /// Twenty seconds of frames: the reward screen collects the bits itself after three.
        /// </summary>
        private const int MaxFrames = 600;
        private const int RewardScreenState = -9999;
        private const int RewardScreenFinished = 53;
        private const int MuseumShown = 102;

        private DiContainer _container;
        private IStateManager _stateManager;

        [Fact]
        public void TheRewardScreenCollectsTheBitsAwardedAndItsLetsGoStartsTheNextActivity()
        {
            Load("Sandbox");
            RunUntil(() => IsRunning("Sandbox") && _stateManager.State == RewardScreenState);
            var activity = (Activity)_stateManager.Activity;
            Assert.Equal(6009, activity.RewardManager.BoosterBitsEarnedInThisActivity);

            RunUntil(() => _stateManager.Interaction == RewardScreenFinished);
            Assert.Equal(6009, _container.Resolve<IStudentData>().BoosterBits);
            var navBar = _container.Resolve<NavBar>();
            Assert.True(navBar.IsButtonEnabled(NavBarButton.LetsGo));
            var letsGo = navBar.GetButtonSprite(NavBarButton.LetsGo).ScreenRect;
            Program.Click(string.Format(CultureInfo.InvariantCulture, "{0} {1}", letsGo.X + letsGo.Width / 2, letsGo.Y + letsGo.Height / 2));

            RunUntil(() => IsRunning("ActivityMenu"));
        }

        /// <summary>
        /// The lab's tests end their activity with LetsGo once their result is posted, whatever
        /// state it is in.
        /// </summary>
        [Fact]
        public void ALetsGoWhileTheRewardScreenShowsEndsTheActivity()
        {
            Load("Sandbox");
            RunUntil(() => IsRunning("Sandbox") && _stateManager.State == RewardScreenState);

            ((Activity)_stateManager.Activity).LetsGo();

            RunUntil(() => IsRunning("ActivityMenu"));
        }

        /// <summary>
        /// In cloud mode the menu shows its museum button, the first of its sidebar's icons. A demo
        /// user has a reward visit earned, so the exhibit chosen is visited.
        /// </summary>
        [Fact]
        public void TheMenusMuseumButtonShowsTheMuseumAndTheExhibitChosenIsVisited()
        {
            Load("ActivityMenu");
            var preferences = _container.Resolve<IPreferences>();
            preferences.SetString(PreferenceKeys.CloudSiteCode, "lab");
            preferences.SetBoolean(PreferenceKeys.DemoActivated, true);
            preferences.SetString(PreferenceKeys.LoggedInUser, AuthenticationManager.DemoUser);
            // The menu takes input once its tiles are shown (state 2, interaction 6).
            RunUntil(() => IsRunning("ActivityMenu") && _stateManager.State == 2 && _stateManager.Interaction > 6);

            Program.Click("27 504");

            VisitTheFirstExhibit();
        }

        /// <summary>
        /// In cloud mode the bits Sandbox awards earn a reward visit (one each thousand), so the
        /// reward screen shows its museum button once they are collected.
        /// </summary>
        [Fact]
        public void TheBitsEarnAVisitAndTheRewardScreensMuseumButtonShowsTheMuseum()
        {
            Load("Sandbox");
            _container.Resolve<IPreferences>().SetString(PreferenceKeys.CloudSiteCode, "lab");
            RunUntil(() => IsRunning("Sandbox") && _stateManager.State == RewardScreenState && _stateManager.Interaction == RewardScreenFinished);

            // The button, 62 % of its art, stands over the booster bit meter.
            Program.Click("693 293");

            VisitTheFirstExhibit();
        }

        /// <summary>
        /// An overlay made while a reward visit is due switches from its loading screen to the
        /// museum's; the UI camera stays off under it.
        /// </summary>
        [Fact]
        public void TheMuseumLoadingScreenKeepsTheUICameraOff()
        {
            Load("EndOfProduct");
            var cameras = _container.Resolve<ICameras>();

            new OverlayScreen(_container.Resolve<IOverlayScreenController>(), _container.Resolve<ProductConfigurator>(), new RewardsDue(),
                _container.Resolve<ILoadingScreen>(), _container.Resolve<IProgress>(), cameras);

            Assert.False(cameras.CameraUI.Enabled);
        }

        /// <summary>
        /// Each SaveChanges reads the stored record once and saves once.
        /// </summary>
        [Fact]
        public void EachSaveOfTheStudentDataSavesItOnce()
        {
            Load("EndOfProduct");
            var saves = 0;
            _container.Resolve<IStudentDataProvider>().OnSetValueCompleted += (s, e) => saves++;
            var studentData = _container.Resolve<IStudentData>();

            studentData.SaveChanges();
            studentData.SaveChanges();

            Assert.Equal(2, saves);
        }

        /// <summary>
        /// A logged-in student whose stored record has a reward visit earned keeps it once loaded.
        /// </summary>
        [Fact]
        public void AStoredRewardVisitIsStillEarnedOnceTheStudentDataIsLoaded()
        {
            var stored = new StoredRecord { Record = new StudentDataSerializable { XP = 2500, TimeForRewards = true } };

            Assert.True(LoggedInStudentData(stored).EarnedRewardVisit);
        }

        /// <summary>
        /// Bits earned after arriving at the rewards earn the next visit only at the next thousand.
        /// </summary>
        [Fact]
        public void BitsEarnedAfterArrivingAtTheRewardsEarnNoVisitBeforeTheNextThousand()
        {
            var studentData = LoggedInStudentData(new StoredRecord { Record = new StudentDataSerializable { XP = 2500 } });
            studentData.AddNewBoosterBits(600);
            studentData.ArrivedAtRewards();

            studentData.AddNewBoosterBits(10);

            Assert.False(studentData.EarnedRewardVisit);
        }

        /// <summary>
        /// A save whose read of the stored record fails leaves the teacher's assigned bits stored.
        /// </summary>
        [Fact]
        public void ASaveWhoseReadFailsKeepsTheStoredTeacherBits()
        {
            var assigned = new[] { new TeacherAssignedBoosterBits { activity = "Sandbox", amount = 50 } };
            var stored = new StoredRecord { Record = new StudentDataSerializable { XP = 2500, TeacherAssigned = assigned } };
            var studentData = LoggedInStudentData(stored);
            studentData.SaveChanges();

            stored.ReadFails = true;
            studentData.SaveChanges();

            Assert.Equal(assigned, stored.Record.TeacherAssigned);
        }

        /// <summary>
        /// Once the teacher's bits are awarded, a save is made though the stored record has no
        /// teacher assignments left.
        /// </summary>
        [Fact]
        public void ASaveAfterTeacherBitsAreAwardedIsMadeWhenNoneAreStoredAnyMore()
        {
            var assigned = new[] { new TeacherAssignedBoosterBits { activity = "Sandbox", amount = 50 } };
            var stored = new StoredRecord { Record = new StudentDataSerializable { XP = 2500, TeacherAssigned = assigned } };
            var studentData = LoggedInStudentData(stored);
            studentData.AddNewBoosterBits(50);
            studentData.TeacherBitsAwarded();
            stored.Record.TeacherAssigned = null;

            studentData.SaveChanges();

            Assert.Equal(2550, stored.Record.XP);
            Assert.Null(stored.Record.TeacherAssigned);
        }

        public void Dispose()
        {
            if (_container != null)
            {
                var preferences = _container.Resolve<IPreferences>();
                preferences.DeleteKey(PreferenceKeys.CloudSiteCode);
                preferences.DeleteKey(PreferenceKeys.DemoActivated);
                preferences.DeleteKey(PreferenceKeys.LoggedInUser);
            }

            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform != null && transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
        }

        /// <summary>
        /// The museum's exhibits stand in a row from the left, AvatarCustomization first; the one
        /// chosen ends the activity and is visited.
        /// </summary>
        private void VisitTheFirstExhibit()
        {
            RunUntil(() => _stateManager.State == RewardScreenState && _stateManager.Interaction == MuseumShown);
            Program.Click("30 210");

            RunUntil(() => IsRunning("AvatarCustomization"));
        }

        /// <summary>
        /// A reward interceptor with a visit due, to the shake exhibit.
        /// </summary>
        private class RewardsDue : IRewardInterceptor
        {
            public bool DidStudentChooseRewards => true;

            public void StudentChoseToVisitRewards(RewardSelection selection)
            {
            }

            public bool TimeForRewards() => true;

            public bool RewardsActiveForThisUser() => true;

            public int LevelRequirement(RewardSelection selection) => 0;

            public bool IsRewardActivity(string activityName) => false;

            public RewardSelection SelectedReward() => RewardSelection.Shake;
        }

        /// <summary>
        /// The student data of a logged-in student, read from the record given.
        /// </summary>
        private StudentData LoggedInStudentData(StoredRecord stored)
        {
            Load("EndOfProduct");
            return new StudentData(stored, _container.Resolve<ILogger>(), new LoggedIn(), _container.Resolve<AuthenticationManager>(), _container.Resolve<ITeacherSessionData>());
        }

        private class LoggedIn : IAuthenticationInfo
        {
            public bool IsStudentLoggedIn => true;

            public string LoggedInUser => "student";
        }

        /// <summary>
        /// A stored student record, whose reads answer at once and fail while ReadFails is set.
        /// </summary>
        private class StoredRecord : IStudentDataProvider
        {
            public StudentDataSerializable Record;
            public bool ReadFails;

            public event EventHandler<StudentDataProviderEventArgs> OnGetValueCompleted;
            public event EventHandler<StudentDataProviderEventArgs> OnSetValueCompleted;

            public void GetValueAsync(string key)
            {
                OnGetValueCompleted?.Invoke(this, new Answer(key, !ReadFails, Record));
            }

            public void SetValueAsync<T>(string key, T value)
            {
                Record = value as StudentDataSerializable;
                OnSetValueCompleted?.Invoke(this, new Answer(key, true, value));
            }

            private class Answer : StudentDataProviderEventArgs
            {
                private readonly object _value;

                public Answer(string key, bool success, object value) : base(key, success)
                {
                    _value = value;
                }

                public override T GetValue<T>() => (T)_value;
            }
        }

        private void Load(string activity)
        {
            _container = Program.LoadScene("http://localhost/?activity=" + activity + "&dataset=0").GetComponent<CompositionRoot>().Container;
            _stateManager = _container.Resolve<IStateManager>();
        }

        private bool IsRunning(string activityName)
        {
            return _stateManager.Activity != null && _stateManager.Activity.ActivityName == activityName;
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
