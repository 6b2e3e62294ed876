/*
 * Keeps a student's booster bits, XP, bananas and tutorial flags, derives level and reward-visit
 * progress from XP, and syncs them with a student data provider. The constructor picks the source:
 * a logged-in student triggers an asynchronous read whose completion sets the values, a teacher or
 * demo user gets fixed local values, and anyone else starts empty. The last two are marked
 * downloaded at once. SaveChanges rereads the stored record, merges teacher-assigned bits and
 * writes the local values back, but it is refused when the first read failed. Subscribers to
 * either public event are also called once on subscribing.
 */
using System;
using SelvoVel.Framework;
using QuaviTix.Extensions;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Framework;
using UnityEngine;
using ILogger = ValneRex.Framework.ILogger;

public class StudentData : IStudentData {
    /// <summary>
    /// XP per level. Level is XP divided by this, truncated, plus one, so 9500 XP is level 3.
    /// </summary>
    public const int LEVEL_UP_THRESHOLD = 4000;
    /// <summary>
    /// XP per reward visit. A visit is earned each time XP passes a new multiple of this.
    /// </summary>
    public const int TIME_FOR_REWARDS_THRESHOLD = 1000;

    private int _boosterBits;
    public TeacherAssignedBoosterBits[] BitsAssignedFromTeacher { get; private set; }
    private int _xp;
    private int _bananasLoaded;
    private bool _earnedRewardVisit;

    private IStudentDataProvider _studentDataProvider;
    private ILogger _logger;
    private bool TeacherBitsHaveBeenAwarded;

    /// <summary>
    /// XP divided by 1000, taken when the last reward visit was used and at the current XP.
    /// ArrivedAtRewards copies the new value into the old one.
    /// </summary>
    private int _oldXPSubLevel;
    private int _newXPSubLevel;
    /// <summary>
    /// Level at load time, used by StudentGainedLevel. Only Initialize sets it.
    /// </summary>
    private int _oldLevel;

    private bool _isDownloaded;
    private bool _success;

    public StudentData(IStudentDataProvider studentDataProvider, ILogger logger, IAuthenticationInfo authenticationInfo,
        AuthenticationManager authenticationManager, ITeacherSessionData teacherSessionData) {
        RewardSystemTutorialFinished = true;

        _studentDataProvider = studentDataProvider;

        _logger = logger;
        // Both handlers are attached before the read is requested, so its completion cannot be
        // missed.
        _studentDataProvider.OnGetValueCompleted += GetValueCompleted;
        _studentDataProvider.OnSetValueCompleted += SetValueCompleted;

        IsTeacherOrDemoUser = teacherSessionData.Token != null || (authenticationManager.IsDemoAuthorized && authenticationManager.IsSalesDemo);

        if (authenticationInfo.IsStudentLoggedIn) {
            _studentDataProvider.GetValueAsync(StudentDataKey.StudentData.ToString());
        } else if (IsTeacherOrDemoUser) {
            // With 106000 XP, these fixed teacher or demo values start at level 27 and reward
            // sub-level 106.
            var data = new StudentDataSerializable {
                BoosterBits = 106000,
                XP = 106000,
                BananasLoaded = 0,
                TimeForRewards = true,
                JungleHabitatTutorialFinished = false,
                RewardsTutorialFinished = true
            };

            Initialize(data);

            _success = true;
            _isDownloaded = true;
            _downloadedEvent.RaiseEvent(null, new SuccessArgs(SuccessfullyDownloaded));

        } else {
            // No student and no teacher: values stay at their defaults but count as a successful
            // download, so SaveChanges may still run.
            _success = true;
            _isDownloaded = true;
            _downloadedEvent.RaiseEvent(null, new SuccessArgs(SuccessfullyDownloaded));
        }
    }

    private event Action _onBoosterBitsChanged;
    private event EventHandler<SuccessArgs> _downloadedEvent;

    /// <summary>
    /// A handler added after the download has finished is called at once with the result, so it
    /// never waits for an event that already fired.
    /// </summary>
    public event EventHandler<SuccessArgs> OnDownloadComplete {
        add {
            if (value != null && _isDownloaded) {
                value(null, new SuccessArgs(_success));
            }
            _downloadedEvent += value;
        }
        remove {
            _downloadedEvent -= value;
        }
    }

    /// <summary>
    /// The handler is called immediately on subscribing, so it can read the current balance and XP.
    /// </summary>
    public event Action OnBoosterBitsChanged {
        add {
            if (value != null) {
                value();
            }
            _onBoosterBitsChanged += value;
        }
        remove {
            _onBoosterBitsChanged -= value;
        }
    }

    public int BoosterBits {
        get { return _boosterBits; }
        private set {
            _boosterBits = value;
            _onBoosterBitsChanged.RaiseAction();
        }
    }

    public int Level {
        get { return Mathf.FloorToInt(_xp/LEVEL_UP_THRESHOLD) + 1; }
    }

    // Percentage of XP to earn next level (4000 XP to earn)
    public float PercentageOfNextLevelCompleted {
        // 9500 XP gives 1500 / 4000 = 0.375.
        get { return (_xp % (float)LEVEL_UP_THRESHOLD) / LEVEL_UP_THRESHOLD; }
    }

    // Percentage of XP to earn next museum visit (1000 XP to earn)
    public float PercentageOfMuseumVisitCompleted {
        // Counts whole visits earned since the last one taken, plus the fraction toward the next.
        // With old sub-level 9, new sub-level 10 and 10500 XP, this gives 1 + 0.5 = 1.5.
        get {
            int numberOfMuseumVisitsFromLastLevelUp = _newXPSubLevel - _oldXPSubLevel;
            float percentageOfMuseumVisitSinceLastLevelUp = (_xp % (float)TIME_FOR_REWARDS_THRESHOLD) / TIME_FOR_REWARDS_THRESHOLD;
            return numberOfMuseumVisitsFromLastLevelUp + percentageOfMuseumVisitSinceLastLevelUp;
        }
    }

    public int LevelUpThreshold {
        get { return LEVEL_UP_THRESHOLD; }
    }

    public int RewardsThreshold {
        get { return TIME_FOR_REWARDS_THRESHOLD; }
    }

    public int XP {
        get { return _xp; }
        // Setting XP also raises the booster-bits event, so adding new bits notifies twice.
        private set {
            _xp = value;
            _onBoosterBitsChanged.RaiseAction();
        }
    }

    public int BananasLoaded {
        get { return _bananasLoaded; }
        set { _bananasLoaded = value; }
    }

    public bool EarnedRewardVisit {
        get { return _earnedRewardVisit; }
    }

    public bool StudentGainedLevel {
        get { return Level > _oldLevel; }
    }

    public bool RewardSystemTutorialFinished { get; set; }

    public bool JungleHabitatTutorialFinished { get; set; }

    public bool SuccessfullyDownloaded {
        get { return _isDownloaded && _success; }
    }

    public bool IsTeacherOrDemoUser { get; private set; }

    public void ArrivedAtRewards() {
        _earnedRewardVisit = false;
        // The next visit is earned at the next multiple of 1000 above the XP now.
        _oldXPSubLevel = _newXPSubLevel;
        SaveChanges();
    }

    public void AddNewBoosterBits(int bitsToAdd) {
        AddBoosterBits(bitsToAdd, true);
    }

    public void RefundOldBoosterBits(int bitsToAdd) {
        AddBoosterBits(bitsToAdd, false);
    }

    /// <summary>
    /// New bits raise both the balance and XP, while refunds raise only the balance. Crossing a
    /// multiple of 1000 sets the visit flag: from 2800 XP, adding 300 gives 3100, and sub-level 3
    /// is above 2.
    /// </summary>
    private void AddBoosterBits(int bitsToAdd, bool newBits) {
        BoosterBits = BoosterBits + bitsToAdd;
        if (newBits) {
            XP = XP + bitsToAdd;

            _newXPSubLevel = Mathf.FloorToInt(_xp/TIME_FOR_REWARDS_THRESHOLD);
            if (_newXPSubLevel > _oldXPSubLevel) {
                _earnedRewardVisit = true;
            }
        }
    }

    public void RemoveBoosterBits(int bitsToRemove) {
        BoosterBits = BoosterBits - bitsToRemove;
    }

    /// <summary>
    /// Sub-levels and _oldLevel are not recomputed here, so reward progress and StudentGainedLevel
    /// still measure from the earlier values.
    /// </summary>
    public void OverwriteBoosterBitsAndXP(int boosterBits, int xp) {
        BoosterBits = boosterBits;
        XP = xp;
    }

    /// <summary>
    /// Only after this does a save strip locally known teacher entries from the stored list.
    /// </summary>
    public void TeacherBitsAwarded() {
        TeacherBitsHaveBeenAwarded = true;
    }

    private StudentDataSerializable Serializable() {

        return new StudentDataSerializable {
            BoosterBits = BoosterBits,
            XP = XP,
            BananasLoaded = _bananasLoaded,
            TimeForRewards = _earnedRewardVisit,
            JungleHabitatTutorialFinished = JungleHabitatTutorialFinished,
            RewardsTutorialFinished = RewardSystemTutorialFinished,
            TeacherAssigned = BitsAssignedFromTeacher,
        };
    }

    private void Initialize(StudentDataSerializable data) {
        BoosterBits = data.BoosterBits;
        XP = data.XP;
        BitsAssignedFromTeacher = data.TeacherAssigned;
        _bananasLoaded = data.BananasLoaded;
        _earnedRewardVisit = data.TimeForRewards;
        JungleHabitatTutorialFinished = data.JungleHabitatTutorialFinished;
        RewardSystemTutorialFinished = data.RewardsTutorialFinished;

        _oldXPSubLevel = Mathf.FloorToInt(_xp/TIME_FOR_REWARDS_THRESHOLD);
        _newXPSubLevel = Mathf.FloorToInt(_xp/TIME_FOR_REWARDS_THRESHOLD);
        _oldLevel = Level;
    }

    public void SaveChanges() {
        if (SuccessfullyDownloaded) {
            // Removing the load handler stops later reads from re-initializing the local values.
            _studentDataProvider.OnGetValueCompleted -= GetValueCompleted;
            // Later read completions merge and save instead of re-initializing the local values,
            // once each: removing first keeps a single subscription over repeated saves.
            _studentDataProvider.OnGetValueCompleted -= MergeDatabaseChangesAndSave;
            _studentDataProvider.OnGetValueCompleted += MergeDatabaseChangesAndSave;
            _studentDataProvider.GetValueAsync(StudentDataKey.StudentData.ToString());
        } else {
            _logger.Warning("Original download of StudentData failed so we're skipping the save to avoid overwriting.");
        }
    }

    private void MergeDatabaseChangesAndSave(object sender, StudentDataProviderEventArgs e) {

        // If this read returns nothing, the local state is saved unchanged. If it fails, nothing is
        // saved, as after a failed download, so teacher bits it could not read are not overwritten.
        if (e.Success) {
            var dbData = e.GetValue<StudentDataSerializable>();
            if (dbData != null) {
                BitsAssignedFromTeacher = MergeTeacherBits(dbData.TeacherAssigned, BitsAssignedFromTeacher);
            }
            _studentDataProvider.SetValueAsync(StudentDataKey.StudentData.ToString(), Serializable());
        }

        // The local teacher list is dropped after every read completion. A save sent above already
        // built its record with the merged list.
        BitsAssignedFromTeacher = null;
    }

    /// <summary>
    /// Removes from the stored list each entry whose activity and amount match any local entry. It
    /// walks backwards so RemoveAt does not shift entries not yet checked. Stored [A 100, B 50]
    /// with local [A 100] leaves [B 50], and an empty result becomes null. Without the awarded
    /// flag, or with either list null, the stored list is returned unchanged.
    /// </summary>
    private TeacherAssignedBoosterBits[] MergeTeacherBits(TeacherAssignedBoosterBits[] newer, TeacherAssignedBoosterBits[] older) {
        if (newer == null || older == null || !TeacherBitsHaveBeenAwarded) {
            return newer;
        }

        var list = new System.Collections.Generic.List<TeacherAssignedBoosterBits>(newer);

        for (var newerIndex = list.Count-1; newerIndex > -1; newerIndex--) {
            for (var olderIndex = 0; olderIndex < older.Length; olderIndex++) {
                if (older[olderIndex].activity == list[newerIndex].activity && older[olderIndex].amount == list[newerIndex].amount) {
                    list.RemoveAt(newerIndex);
                    break;
                }
            }
        }

        var result = list.ToArray();
        return (result.Length > 0) ? result : null;
    }

    /// <summary>
    /// Resets the balance, XP, bananas and jungle tutorial flag. The reward sub-levels, the level
    /// at load and the teacher list keep their values.
    /// </summary>
    public void Clear() {
        OverwriteBoosterBitsAndXP(0, 0);
        BananasLoaded = 0;
        JungleHabitatTutorialFinished = false;
    }

    public void Debug() {
        _logger.Debug("\n================= STUDENT DATA DUMP ==================\n");
        _logger.Debug("BoosterBits: " + BoosterBits + " - XP: " + XP + " - Level: " + Level);
        _logger.Debug("Bananas Loaded in Bananapult: " + BananasLoaded);
        _logger.Debug("Tutorial is finished?: " + JungleHabitatTutorialFinished);
        _logger.Debug("\n======================================================\n");
    }

    // Events the interface will definitely respond to.
    private void GetValueCompleted(object sender, StudentDataProviderEventArgs e) {
        // A successful read with no stored record keeps the current values and still counts as
        // success. A failed read leaves _success false, which blocks every later SaveChanges.
        if (e.Success) {
            var data = e.GetValue<StudentDataSerializable>();
            if (data != null) {
                Initialize(data);
                _logger.Debug("Download of StudentData was successful.");
            }
            _success = true;
        } else {
            _logger.Error("Download of StudentData failed.");
            _success = false;
        }

        _isDownloaded = true;
        _downloadedEvent.RaiseEvent(null, new SuccessArgs(SuccessfullyDownloaded));
    }

    private void SetValueCompleted(object sender, StudentDataProviderEventArgs e) {
        if (e.Success) {
            _logger.Debug("StudentData save was successful.");
        } else {
            _logger.Error("Failure saving StudentData.");
        }
    }

}

/// <summary>
/// Shape of the stored StudentData record. TimeForRewards carries the earned-visit flag.
/// </summary>
public class StudentDataSerializable {
    public int BoosterBits { get; set; }
    public int XP { get; set; }
    public int BananasLoaded { get; set; }
    public bool TimeForRewards { get; set; }

    public bool JungleHabitatTutorialFinished { get; set; }
    public bool RewardsTutorialFinished { get; set; }
    public TeacherAssignedBoosterBits[] TeacherAssigned { get; set; }
}
