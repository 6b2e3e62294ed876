/*
 * Describes a student's reward state: booster bits, level, XP, progress percentages toward the
 * next level and museum visit, and the thresholds behind them. Tutorial and banana counts are the
 * only settable values. Methods add, refund, remove or overwrite bits and XP, and SaveChanges is a
 * separate call from all of them. Events signal download completion and booster bit changes.
 */
using System;

public interface IStudentData
{
    int BoosterBits { get; }
    int Level { get; }

    TeacherAssignedBoosterBits[] BitsAssignedFromTeacher{ get; }

    float PercentageOfNextLevelCompleted { get; }
    float PercentageOfMuseumVisitCompleted { get; }

    int LevelUpThreshold { get; }
    int RewardsThreshold { get; }
    int XP { get; }

    int BananasLoaded { get; set; }

    bool SuccessfullyDownloaded { get; }

    bool EarnedRewardVisit { get; }
    bool StudentGainedLevel { get; }
    bool RewardSystemTutorialFinished { get; set; }
    bool JungleHabitatTutorialFinished { get; set; }

    bool IsTeacherOrDemoUser { get; }

    /// <summary>
    /// Reports the download outcome through SuccessArgs, alongside the SuccessfullyDownloaded flag.
    /// </summary>
    event EventHandler<SuccessArgs> OnDownloadComplete;
    event Action OnBoosterBitsChanged;

    void ArrivedAtRewards();
    void AddNewBoosterBits(int bitsToAdd);
    void RefundOldBoosterBits(int bitsToAdd);
    void RemoveBoosterBits(int bitsToRemove);
    /// <summary>
    /// Replaces both values in one call rather than adjusting them by a delta.
    /// </summary>
    void OverwriteBoosterBitsAndXP(int boosterBits, int xp);
    void TeacherBitsAwarded();
    void SaveChanges();
    void Clear();
    void Debug();
}
