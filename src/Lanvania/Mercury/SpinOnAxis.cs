/*
 * Spins the object about one of its local axes at Speed revolutions per minute.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class SpinOnAxis : MonoBehaviour
    {
        [Tooltip("Revolutions per minute")]
        public float Speed = 1f;
        public Axis Axis = Axis.Y;

        public void Update()
        {
            // Degrees per frame are 360 * Speed * deltaTime / 60. For example, Speed 1 at 60 fps
            // turns 0.1 degrees a frame, which is one full turn a minute.
            float rotation = (Time.deltaTime / 60);
            switch (Axis)
            {
                case Axis.X:
                    transform.Rotate(360 * Speed * rotation, 0, 0);
                    break;
                case Axis.Y:
                    transform.Rotate(0, 360 * Speed * rotation, 0);
                    break;
                case Axis.Z:
                    transform.Rotate(0, 0, 360 * Speed * rotation);
                    break;
            }
        }
    }
}
