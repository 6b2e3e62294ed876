/*
 * Three axes with explicit values 0 to 2, so X is the default.
 */
using System;

namespace ValneRex.Enum
{
    public enum Axis
    {
        X = 0,
        Y = 1,
        Z = 2
    }
}
