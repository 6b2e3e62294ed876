/*
 * Bit-flag assertion kinds, so kinds combine; Position | Rotation gives 12.
 */
using System;
using UnityEngine;

[Flags]
public enum AssertionType
{
    IsActive = 1,
    IsNotActive = 2,
    Position = 4,
    Rotation = 8
}
