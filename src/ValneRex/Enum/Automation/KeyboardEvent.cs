using System;

namespace ValneRex.Enum.Automation
{
    /// <summary>
    /// Changed is zero, so it is the default and cannot be tested as a flag.
    /// </summary>
    [Flags]
    public enum KeyboardEvent
    {
        Changed     = 0x0000,
        Completed   = 0x0001,
        Next        = 0x0002,
        Show        = 0x0004,
        Hide        = 0x0008,
        /// <summary>
        /// A key pressed changes the input, as Changed.
        /// </summary>
        Press       = Changed
    }
}
