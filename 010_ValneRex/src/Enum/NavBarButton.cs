namespace ValneRex.Enum
{
    public enum NavBarButton
    {
        /// <summary>
        /// Explicit values keep each button's number fixed when new buttons are added.
        /// </summary>
        CheckMark = 0,
        Pause = 1,
        Listen = 2,
        L1 = 3,
        Printer = 4,
        PlayAgain = 5,
        MoveOn = 6,
        LetsGo = 7,
        Museum = 8,
        Warp = 9,
        Custom = 10,
        LetsGoIncorrect = 11,
        Preferences = 12,
        DebugInfo = 13,
        OnScreenLog = 14,
        WarpAndPlayAgain = 15
    }
}
