/*
 * Stands in for student data that has nothing behind it. Every read-only property returns its
 * type's default value: zero, false or null. The two events are declared but never raised, and
 * each method that would change or save data does nothing. Only BananasLoaded and the two tutorial
 * flags keep a value a caller assigns.
 */
using System;
using Lanvania.Business.Model;

public class NoopStudentData : IStudentData
{
    public NoopStudentData()
    {
        // no data.
    }

    /// <summary>
    /// Never raised here, so a handler waiting on a download is never called.
    /// </summary>
    public event EventHandler<SuccessArgs> OnDownloadComplete;
    public event Action OnBoosterBitsChanged;

    public int BoosterBits { get; private set; }
    public int Level { get; private set; }
    /// <summary>
    /// Null rather than an empty array, because nothing assigns it.
    /// </summary>
    public TeacherAssignedBoosterBits[] BitsAssignedFromTeacher { get; private set; }
    public float PercentageOfNextLevelCompleted { get; private set; }
    public float PercentageOfMuseumVisitCompleted { get; private set; }
    public int LevelUpThreshold { get; private set; }
    public int RewardsThreshold { get; private set; }
    public int XP { get; private set; }
    public int BananasLoaded { get; set; }
    /// <summary>
    /// Stays false, so callers checking it see the download as not successful.
    /// </summary>
    public bool SuccessfullyDownloaded { get; private set; }
    public bool EarnedRewardVisit { get; private set; }
    public bool StudentGainedLevel { get; private set; }
    public bool RewardSystemTutorialFinished { get; set; }
    public bool JungleHabitatTutorialFinished { get; set; }
    public bool IsTeacherOrDemoUser { get; private set; }

    public void ArrivedAtRewards()
    {
    }

    public void AddNewBoosterBits(int bitsToAdd)
    {
    }

    public void RefundOldBoosterBits(int bitsToAdd)
    {
        
    }

    public void RemoveBoosterBits(int bitsToRemove)
    {
        // no data.
    }

    public void OverwriteBoosterBitsAndXP(int boosterBits, int xp)
    {
        // no data.
    }

    public void TeacherBitsAwarded()
    {
    }

    public void SaveChanges()
    {
        // no data.
    }

    public void Clear()
    {
        // no data.
    }

    public void Debug()
    {
        // no data.
    }
}
