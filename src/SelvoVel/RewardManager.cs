/*
 * Collects the booster bits a student earns during an activity and hands them, with any
 * teacher-assigned bits, to a reward screen. Activities add bits through AddBoosterBit or
 * AddOrangeBoosterBit, which append to a shared list and add to a running value. ShowRewardScreen
 * then adds a perfect-score bit if earned, builds one award set for the current activity and one
 * per teacher assignment, and starts the presentation. The display properties read the student
 * data and the screen to decide whether rewards still need showing.
 */
using System;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Enum;
using System.Collections.Generic;

namespace SelvoVel
{
    public class RewardManager : IDisposable, IRewardManager
    {
        private IRewardScreen _rewardScreen;
        private IBoosterBitFactory _boosterBitFactory;
        private global::IStudentData _studentData;
        private ILogger _logger;
        private ISessionData _sessionData;
        /// <summary>
        /// Set by any add call, and one of the conditions that make rewards worth displaying.
        /// </summary>
        private bool _rewardsEarnedDuringActivity;
        /// <summary>
        /// Bits earned in this activity; the same list object is passed to the screen as the
        /// current activity's award set.
        /// </summary>
        private List<IBoosterBit> _newBoosterBits;
        /// <summary>
        /// Running sum of the values of the bits added in this activity, orange increments
        /// included.
        /// </summary>
        private int _newBBValue;
        private IBoosterBit _orangeBoosterBit;
        /// <summary>
        /// Set after the first ShowRewardScreen call so RewardsToDisplay stays true afterwards.
        /// </summary>
        bool _rewardsStarted;

        public List<IBoosterBit> EarnedBits { get; set; }
        
        public bool RewardsPresented { get; set; }
        
        public bool EarnedRewardVisit { get; set; }
        
        public RewardManager(IRewardScreen rewardScreen, IBoosterBitFactory boosterBitFactory, global::IStudentData studentData, ILogger logger, ISessionData sessionData)
        {
            _rewardScreen = rewardScreen;
            _boosterBitFactory = boosterBitFactory;
            _studentData = studentData;
            _logger = logger;
            _sessionData = sessionData;
            _rewardsEarnedDuringActivity = false;
            _newBoosterBits = new List<IBoosterBit>();
        }

        private bool RewardsToDisplay
        {
            // Because && binds tighter than ||, any one of these is enough: bits earned this
            // activity, a non-empty teacher assignment array, or a presentation already started.
            get { return _rewardsEarnedDuringActivity || (_studentData.BitsAssignedFromTeacher != null && _studentData.BitsAssignedFromTeacher.Length > 0 || _rewardsStarted); }
        }

        public bool NeedToDisplayRewards
        {
            // Also requires that the screen has not yet presented rewards and that the user is not
            // a teacher or demo user.
            get { return RewardsToDisplay && !_rewardScreen.RewardsPresented && !_studentData.IsTeacherOrDemoUser; }
        }

        public bool RewardScreenIsShowing { get; private set; }

        public int BoosterBitCount
        {
            // Saved total plus what was earned in this activity, e.g. 40 stored and 5 new gives
            // 45.
            get { return _studentData.BoosterBits + _newBBValue;  }
        }

        public int BoosterBitsEarnedInThisActivity
        {
            get { return _newBBValue; }
        }

        public void ShowRewardScreen()
        {
            // Checked before the list is built so the perfect-score bit is in it; a second call
            // finds that bit in the list, so AllCorrect is false and no second one is added.
            if (AllCorrect()) { AddBoosterBit(BoosterBitColor.PerfectScore, true); }
            
            RewardScreenIsShowing = true;

            var boosterBitAwardList = new List<BoosterBitAwardSet>();

            var boosterBitAwardSet = new BoosterBitAwardSet { ActivityName = "currentActivity", BoosterBits = _newBoosterBits, IsTeacherAwarded = false };
            boosterBitAwardList.Add(boosterBitAwardSet);

            // Each teacher assignment becomes its own set of Diplomat bits, one per unit of
            // amount, so an amount of 0 yields an empty set.
            if (_studentData.BitsAssignedFromTeacher != null)
            {
                foreach (var boosterBitAssignment in _studentData.BitsAssignedFromTeacher)
                {                
                    var teacherAssignedBoosterBits = new List<IBoosterBit>();
                    for (var i = 0; i < boosterBitAssignment.amount; i++)
                    {
                        teacherAssignedBoosterBits.Add(_boosterBitFactory.Create(BoosterBitColor.Diplomat));
                    }

                    var activityName = boosterBitAssignment.activity;
                    // Splitting first inserts a space before a '(' that follows a letter, and
                    // RemoveLexileAndStuff then trims that space along with the bracket:
                    // "TreasureDivers(G3)" becomes "Treasure Divers ( G 3)" and then "Treasure
                    // Divers".
                    activityName = SplitCamelCase(activityName);
                    activityName = RemoveLexileAndStuff(activityName);

                    boosterBitAwardSet = new BoosterBitAwardSet { ActivityName = activityName, BoosterBits = teacherAssignedBoosterBits, IsTeacherAwarded = true };
                    boosterBitAwardList.Add(boosterBitAwardSet);
                }
            }

            _rewardScreen.DoRewardPresentation(boosterBitAwardList);
            // Marks that the presentation began, keeping RewardsToDisplay true from now on.
            _rewardsStarted = true;
        }

        public void ShowMuseumMenu()
        {
            RewardScreenIsShowing = true;
            _rewardScreen.ShowMuseumMenu();
        }

        public void AddBoosterBit(BoosterBitColor boosterBitColor)
        {
            AddBoosterBit(boosterBitColor, false);
        }

        private void AddBoosterBit(BoosterBitColor boosterBitColor, bool internalCall)
        {
            // The public overload always passes false, so only ShowRewardScreen skips this check;
            // the check only logs, and the bit is still added.
            if (!internalCall)
            {
                if (boosterBitColor == BoosterBitColor.PerfectScore || boosterBitColor == BoosterBitColor.Purple)
                {
                    _logger.Error(boosterBitColor.ToString() + " Booster Bits cannot be added manually from an activity. They are rewarded automatically when necessary.");
                }
            }
           
            if (boosterBitColor == BoosterBitColor.Orange)
            {
                _logger.Error(boosterBitColor.ToString() + " Booster Bits cannot be added via the AddBoosterBit method. Use AddOrangeBoosterBit instead.");
            }

            // Every bit added here is recorded in the end-of-session info with a count of 1 before
            // it is created.
            _sessionData.EndOfSessionInfo.AddBoosterBit(boosterBitColor, 1);

            var boosterBit = _boosterBitFactory.Create(boosterBitColor);

            _newBoosterBits.Add(boosterBit);
            _newBBValue += boosterBit.Value;


            _rewardsEarnedDuringActivity = true;
        }

        public void AddOrangeBoosterBit(int value)
        {
            // Only the first call creates an orange bit and adds it to the list; later calls raise
            // its value. For example, calls with 3 then 2 leave one orange bit worth 5 and add 5
            // to the running value. Orange bits are not recorded in the end-of-session info.
            if (_orangeBoosterBit == null)
            {
                _orangeBoosterBit = _boosterBitFactory.CreateOrangeBoosterBit(value);
                _newBoosterBits.Add(_orangeBoosterBit);
                _rewardsEarnedDuringActivity = true;
            }
            else
            {
                _orangeBoosterBit.ChangeValue(_orangeBoosterBit.Value + value);
            }
            _newBBValue += value;
        }

        private bool AllCorrect()
        {
            bool result = true;

            int num = 0;
            foreach (var bit in _newBoosterBits)
            {
                // Any bit other than green or orange ends the scan as not perfect; green, orange,
                // green gives true, while orange alone gives false because at least one green is
                // required.
                if (bit.Color != BoosterBitColor.Green && bit.Color != BoosterBitColor.Orange)
                {
                    result = false;
                    break;
                }

                if (bit.Color == BoosterBitColor.Green)
                    num++;
            }

            return result && num > 0;
        }

        public void SetPurpleBoosterBitChance(float percent)
        {
            _boosterBitFactory.SetPurpleProbability(percent);
        }

        public void SaveRewards()
        {
            _studentData.SaveChanges();
        }

        public void RewardScreenState()
        {
            _rewardScreen.RewardScreenState();
        }

        public void Dispose()
        {
            // Only the reward screen is disposed; the factory, student data, logger and session
            // data are left alone.
            if (_rewardScreen != null)
            {
                _rewardScreen.Dispose();
                _rewardScreen = null;
            }
        }

        /// <summary>
        /// Removes grade and extraneous designators from the title
        /// Needed when the title comes from the cloud
        /// </summary>
        private string RemoveLexileAndStuff(string s)
        {
            //Find the first bracket, this will be the beginning of additional information that is not shown on screen
            var n = s.IndexOf('(');

            //If no brackets were found (-1) or the bracket is at position 0 then don't do anything
            if (n > 0)
            {
                //Otherwise, remove everything from the character before the first bracket to the end of the string
                s = s.Remove(n - 1);
            }

            //Return the string
            return s;
        }

        /// <summary>
        /// Inserts spaces into a string before each subsequent upper case letter
        /// 
        /// This is used specifically to separate a cloud based title into something more readable - Ex. (TreasureDivers) becomes (Treasure Divers)
        /// </summary>
        private string SplitCamelCase(string s)
        {
            System.Text.RegularExpressions.Regex r;

            //If we already have a space in the string then the pattern is used as written, whitespace included
            if (s.Contains(" "))
            {
                r = new System.Text.RegularExpressions.Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])");
            }
            //Otherwise the whitespace in the pattern is ignored, so it splits on case changes and non-letters
            else
            {
                // With pattern whitespace ignored, the three lookaround pairs insert a space in
                // three places. One goes between an upper-case run and a capitalised word
                // ("ABCDef" to "ABC Def"). One goes before any capital that follows a non-capital
                // ("TreasureDivers" to "Treasure Divers"). One goes between a letter and a
                // following non-letter ("Level2" to "Level 2").
                r = new System.Text.RegularExpressions.Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
            }

            //For either situation just return the split string
            s = r.Replace(s, " ");
            return s;
        }
    }
}
