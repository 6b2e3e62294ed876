using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// Turns a sprite rotation in radians into a Unity rotation.
    /// </summary>
    public interface IQuaternizer
    {
        Quaternion RotationToAngle(double rotation);
    }
}
