/// <summary>
/// How an activity stands on the lesson map: playable, locked behind an earlier one, or done.
/// </summary>
public enum ActivityStatus
{
    Normal,
    Locked,
    Completed
}
