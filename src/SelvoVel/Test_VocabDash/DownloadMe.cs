/*
 * Declares two internal enums: a move direction of left, right or up, and one of three running
 * lanes.
 */
using System.Diagnostics;

using SelvoVel;
using SelvoVel.VocabDash;

using ValneRex;
using QuaviTix;
using Lanvania.Automation;
using ValneRex.Enum;
using ValneRex.Primitives;

using UnityEngine;

using Activity = SelvoVel.Activity;

namespace SelvoVel.Test_VocabDash
{
    enum MoveDirection
    {
        Left, Right, Up
    }
    enum RunningLane
    {
        Left, Middle, Right
    }
}
