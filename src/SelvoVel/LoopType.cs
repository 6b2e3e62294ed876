/*
 * How something repeats: not at all, by restarting, or back and forth.
 */
using UnityEngine;

namespace SelvoVel
{
    public enum LoopType
    {
        None,
        Loop,
        PingPong
    }
}
