/*
 * An array of waypoint transforms, in order, that make up a climb route.
 */
using Lanvania.Mercury;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IClimbPath
    {
        Transform[] Waypoints { get; }
    }
}
