/*
 * Flag bits naming search directions. Their values do not follow member order, and together they
 * fill all sixteen low bits, so ALL equals the union of every member.
 */
using System;

namespace ValneRex.Enum.Automation
{
    [Flags]
    public enum SearchDirection
    {
        DR  = 0x0001,
        DL  = 0x0002,
        V12 = 0x1000,
        V25 = 0x0004,
        V37 = 0x2000,
        V50 = 0x0008,
        V62 = 0x4000,
        V75 = 0x0010,
        V87 = 0x8000,
        H12 = 0x0020,
        H25 = 0x0040,
        H37 = 0x0080,
        H50 = 0x0100,
        H62 = 0x0200,
        H75 = 0x0400,
        H87 = 0x0800,
        ALL = 0xFFFF
    }
}
