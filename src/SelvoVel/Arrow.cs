/*
 * Up or down direction for an arrow.
 */
using UnityEngine;

namespace SelvoVel
{
    public enum Arrow
    {
        UP,
        DOWN
    }
}
