/*
 * Moves a character with a Unity CharacterController toward target points and checks whether it
 * has arrived. Each MoveTowards call turns the character partly toward the point and steps it at a
 * capped speed without overshooting. It also adds gravity, and resets the vertical speed whenever
 * the character is grounded. Because it scales by Time.deltaTime, it is meant to be called once
 * per frame. Arrival checks use either a 3D distance from a chosen point on the collider or a flat
 * XZ distance with an optional offset.
 */
using UnityEngine;
using ValneRex.Framework;

namespace Lanvania.Mercury
{
    public class CharacterMover : ICharacterMover
    {
        /// <summary>
        /// Added to the vertical velocity each second while gravity applies.
        /// </summary>
        const float GRAVITY = -20f;

        /// <summary>
        /// Arrival radius for the flat check. It is smaller than the 3D radius used by At.
        /// </summary>
        protected const float DELTA_TOLERANCE_2D = 0.05f;
        protected const float DELTA_TOLERANCE = 0.3f;
        protected const float ROTATION_SPEED = 0.5f;
        protected const float GROUND_SPEED = 5.85f;
        protected const float CLIMB_SPEED = 2.5f;
        
        protected float _verticalVelocity;

        protected CharacterController _controller;
        protected Transform _transform;

        
        public CharacterMover(Interface.Framework.ILogger logger, 
                              CharacterController controller, 
                              Transform transform)
        {
            _controller = controller;
            _transform = transform;
        }

        public Vector3 Velocity
        {
            get
            {
                return _controller.velocity;
            }
        }

        public Transform Transform
        {
            get
            {
                return _transform;
            }
        }

        public float DeltaTolerance
        {
            get
            {
                return DELTA_TOLERANCE;
            }
        }

        public void TurnTowards(Vector3 point)
        {
            // Pitch and roll are zeroed so the character only turns around its vertical axis
            // toward the point.
            var currentAngles = Quaternion.LookRotation(point - _transform.position, _transform.up).eulerAngles;
            currentAngles.x = 0f;
            currentAngles.z = 0f;
            
            // Lerp with 0.5 closes about half the remaining angle per call, so 90 degrees off
            // becomes about 45, then 22.5. Turning speed therefore depends on how often this is
            // called.
            var finalRotation = Quaternion.Lerp(_transform.rotation, Quaternion.Euler(currentAngles), ROTATION_SPEED);
            _transform.rotation = finalRotation;
        }

        public float AngleBetween(Vector3 point)
        {
            return Vector3.Angle(_transform.forward, point - _transform.position);
        }

        public bool At(Vector3 point)
        {
            return At(point, DELTA_TOLERANCE, ColliderPoint.Bottom);
        }

        public bool At(Vector3 point, float deltaTolerance, ColliderPoint colliderPoint)
        {
            Vector3 worldPoint;
            switch (colliderPoint)
            {
                case ColliderPoint.Top:
                    // The controller's center offset is added to the position without rotation.
                    // Half the height then shifts the point to the top or bottom of the capsule.
                    worldPoint = _transform.position + _controller.center + Vector3.up * _controller.height / 2;
                    break;

                case ColliderPoint.Center:
                    worldPoint = _transform.position + _controller.center;
                    break;

                default:
                    worldPoint = _transform.position + _controller.center - Vector3.up * _controller.height / 2;
                    break;
            }

            var dist = (point - worldPoint).magnitude;
            return dist < deltaTolerance;
        }

        public bool AtIgnoreY(Vector3 destination)
        {
            return AtIgnoreY(destination, 0f);
        }

        public virtual bool AtIgnoreY(Vector3 destination, float offset)
        {
            var flatCurrentPosition = new Vector2(_transform.position.x, _transform.position.z);
            var flatDestination = new Vector2(destination.x, destination.z);

            // The direction points from the destination back toward the character. A positive
            // offset therefore places the goal that far short of the destination, on the
            // character's side.
            var dirToDestination = (flatCurrentPosition - flatDestination).normalized;
            var finalDestination = flatDestination + dirToDestination * offset;

            var dist = Vector2.Distance(flatCurrentPosition, finalDestination);
            return dist < DELTA_TOLERANCE_2D;
        }

        public void MoveTowards(Vector3 point)
        {
            MoveTowards(point, GROUND_SPEED, true);
        }

        public void MoveTowards(Vector3 point, float speed, bool applyGravity)
        {
            TurnTowards(point);

            var movementDirection = point - _transform.position;
            var moveSpeed = 0f;
            // If a full-speed step would pass the point, the speed is cut to cover exactly the
            // remaining distance this frame. For example, 0.05 units left at 60 fps gives 3 units
            // per second.
            if (speed * Time.deltaTime < movementDirection.magnitude)
            {
                moveSpeed = speed;
            }
            else
            {
                moveSpeed = movementDirection.magnitude / Time.deltaTime;
            }
            movementDirection = movementDirection.normalized * moveSpeed;

            // Apply gravity
            if (applyGravity)
            {
                if (IsGrounded())
                {
                    // While grounded, the downward speed is reset so it does not build up. One
                    // frame of gravity is still added afterwards, keeping a small downward push.
                    _verticalVelocity = 0f;
                }

                _verticalVelocity += GRAVITY * Time.deltaTime;
            }
            else
            {
                // Without gravity, the vertical part of the step comes straight from the direction
                // to the point.
                _verticalVelocity = movementDirection.y;
            }

            var adjustedMotion = new Vector3(movementDirection.x, _verticalVelocity, movementDirection.z);
            // Move takes a displacement, so the velocity is multiplied by the frame time.
            _controller.Move(adjustedMotion * Time.deltaTime);
        }

        /// <summary>
        /// Virtual so that subclasses can supply their own ground test.
        /// </summary>
        protected virtual bool IsGrounded()
        {
            return _controller.isGrounded;
        }
    }
}
