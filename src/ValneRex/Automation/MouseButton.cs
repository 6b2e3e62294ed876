namespace ValneRex.Automation
{
    /// <summary>
    /// Mouse buttons by the number Unity's Input gives them: left 0, right 1. The primary button
    /// is the left one.
    /// </summary>
    public enum MouseButton
    {
        Left,
        Right,
        primary = Left
    }
}
