/*
 * Startup stages in order, from NotRunning at 0 to Running at 4.
 */
using System;

namespace ValneRex.Enum
{
    public enum RunningState
    {
        NotRunning = 0,
        Starting = 1,
        InitializingDatabase = 2,
        Initializing = 3,
        Running = 4
    }
}
