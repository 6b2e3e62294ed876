using System;

namespace ValneRex.Enum
{
    // Engine alert box choices.
    public enum SequenceLogOption
    {
        /// <summary>
        /// Both is 3, the combination of PerStudentLog and EngineLog.
        /// </summary>
        None = 0,
        PerStudentLog = 1,
        EngineLog = 2,
        Both = 3
    }
}
