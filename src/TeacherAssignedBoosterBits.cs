using System;

/// <summary>
/// Booster bits a teacher assigned to the student for one activity, as the student data stores
/// them.
/// </summary>
[Serializable]
public class TeacherAssignedBoosterBits
{
    public string activity;
    public int amount;
}
