/*
 * Something climbable: whether it is climbable now, the path to follow, and its trunk radius.
 */
using Lanvania.Mercury;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IClimbable 
    {
        bool CurrentlyClimbable { get; }
        IClimbPath ClimbPath { get; }
        float TrunkRadius { get; }
    }
}
