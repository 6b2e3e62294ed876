namespace Lanvania.Automation
{
    /// <summary>
    /// The steps a test counts through in IAutomation.State while it ends a run: start, the
    /// result checked, the result posted, done.
    /// </summary>
    public static class AutomationBase
    {
        public const int STATE_INIT = 0;
        public const int STATE_1_NEXT_CHECK = 1;
        public const int STATE_2_NEXT_MARK_AS_DONE = 2;
        public const int STATE_3_NEXT_NEXT = 3;
    }
}
