/*
 * Describes one track piece: its name, primary animation length, root and joint transforms, a
 * settable position and rotation, and an audio clip, plus calls to play its animations at a speed,
 * reset or stop them, and destroy it.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface ITrackPiece
    {
        string Name { get; }
        float PrimaryAnimationLength { get; }

        Transform RootTransform { get; }
        Transform CartJoint { get; }
        Transform MazelJoint { get; }
        Transform CartCameraJoint { get; }

        Vector3 Position { get; set; }
        Quaternion Rotation { get; set; }
        
        AudioClip AudioClip { get; }

        void PlayAnimations(float speed);
        void ResetAnimations();
        void StopAnimations();
        void Destroy();
    }
}
