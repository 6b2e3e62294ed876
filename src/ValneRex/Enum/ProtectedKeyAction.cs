/*
 * Actions bound to protected keys. The first nine have explicit values 0 to 8, and the rest
 * continue implicitly from Activate at 9 to TimeoutResponder at 16.
 */
namespace ValneRex.Enum
{
    public enum ProtectedKeyAction
    {
        Toggle = 0,
        SkipInteraction = 1,
        SkipActivity = 2,
        Warp = 3,
        TimeOut = 4,
        Preferences = 5,
        DebugStatus = 6,
        ToggleOnScreenLog = 7,
        ReplayActivity = 8,
        Activate,
        ActivitySkip,
        DebugMode,
        LogOnScreen,
        Replay,
        Skip,
        TabletPreferencesMenu,
        TimeoutResponder
    }
}
