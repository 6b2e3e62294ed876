/*
 * Moves a point once around a circle about centerVector, starting from startVector. The angle
 * starts at 360 degrees and drops by Speed degrees per call. The point is placed at x = cx +
 * sin(a)*r and y = cy + cos(a)*r, so it starts directly above the center and heads first toward
 * the left.
 */
using UnityEngine;

namespace ValneRex.DirectionalPath
{
    public class CirclePath : PathBase
    {
        private readonly float _radius;
        private readonly float _centerX;
        private readonly float _centerY;
        private float _angleDegrees = 360;

        public CirclePath(float speed, Vector3 startVector, Vector3 centerVector) : base(speed, startVector, startVector)
        {
            MidVector1 = centerVector;

            // Only the vertical offset from the center sets the radius. A start point below the
            // center gives a negative radius, which mirrors the start to the point above.
            _radius = startVector.y - centerVector.y;
            _centerX = centerVector.x;
            _centerY = centerVector.y;
         }

        public override Vector3 GetNextPosition(Vector3 currentPosition)
        {
            _angleDegrees -= Speed;
            float angleRadians = _angleDegrees * Mathf.Deg2Rad;
            currentPosition.x = _centerX + Mathf.Sin(angleRadians) * _radius;
            currentPosition.y = _centerY + Mathf.Cos(angleRadians) * _radius;

            // The end is detected only after the angle passes below 0. PathEnded then fires on
            // every later call until Reset.
            if (_angleDegrees < 0)
            {
                FirePathEndedEvent();
            }

            return currentPosition;
        }

        public override void Reset()
        {
            _angleDegrees = 360;
        }

        public override float GetDistanceToClosestPoint(Vector3 currentPosition)
        {
            var deltaX = currentPosition.x - _centerX;
            var deltaY = currentPosition.y - _centerY;

            var radDist = Mathf.Sqrt(Mathf.Pow(deltaX, 2) + Mathf.Pow(deltaY, 2));
            
            // Scales the offset from the center to length |radius| to get the nearest point on the
            // circle, then measures the distance to it.
            var closestPoint = new Vector3(_centerX + ((deltaX / radDist) * Mathf.Abs(_radius)), _centerY + ((deltaY / radDist) * Mathf.Abs(_radius)));

            return Vector3.Distance(currentPosition, closestPoint);
        }

    }
}
