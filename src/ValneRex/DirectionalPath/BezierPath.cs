/*
 * Moves a point along a cubic Bezier curve from StartVector, shaped by MidVector1 and MidVector2,
 * to EndVector. Each GetNextPosition call advances a curve parameter by a fixed step and evaluates
 * the curve at it. The caller's current position is ignored except at the end. Reset returns the
 * parameter to 0 so the path can be replayed.
 */
using UnityEngine;

namespace ValneRex.DirectionalPath
{
    public class BezierPath : PathBase
    {
        private const float OneStepAmount = 0.0027777F;
        
        private float _nextSpot;
        
        private readonly float _stepRatio;

        public BezierPath(float speed, Vector3 startVector, Vector3 midVector1, Vector3 midVector2,
            Vector3 endVector) : base(speed, startVector, endVector)
        {
            MidVector1 = midVector1;
            MidVector2 = midVector2;

            // The step per call scales with Speed: with Speed 2 the parameter gains about 0.0056
            // per call and reaches 1 after about 180 calls.
            _stepRatio = Speed * OneStepAmount;
        }

        public override void Reset()
        {
            _nextSpot = 0;
        }

        public override Vector3 GetNextPosition(Vector3 currentPosition)
        {
            _nextSpot += this._stepRatio;
            // Once the parameter reaches 1 the endpoint itself is not returned; the position stays
            // put, and PathEnded fires again on every later call until Reset.
            if (_nextSpot >= 1)
            {
                FirePathEndedEvent();
                return currentPosition;
            }

            return GetCubicBezierPoint(_nextSpot);
        }
        
        /// <summary>
        /// Bernstein form: (1-t)^3*P0 + 3(1-t)^2*t*P1 + 3(1-t)*t^2*P2 + t^3*P3, where t=0 gives
        /// StartVector and t=1 gives EndVector.
        /// </summary>
        private Vector3 GetCubicBezierPoint(float nextSpot)
        {
            var remainingSpot = 1 - nextSpot;
            var nextSpotSquared = nextSpot * nextSpot;
            var remainingSpotSquared = remainingSpot * remainingSpot;
            var remainingSpotCubed = remainingSpotSquared * remainingSpot;
            var nextSpotCubed = nextSpotSquared * nextSpot;
            
            return remainingSpotCubed*StartVector +
                   3*remainingSpotSquared*nextSpot*MidVector1 +
                   3*remainingSpot*nextSpotSquared*MidVector2 +
                   nextSpotCubed*EndVector;
        }

        /// <summary>
        /// Approximates the distance by sampling the curve at t = 0, 0.05, 0.10 and so on below 1
        /// (about 20 points) and keeping the nearest. Points between samples and the endpoint at
        /// t=1 are not checked. The result never exceeds the 500000 starting value.
        /// </summary>
        public override float GetDistanceToClosestPoint(Vector3 currentPosition)
        {
            float distance = 500000;
            float spot = 0;

            while (spot < 1)
            {
                var point = GetCubicBezierPoint(spot);
                var sampleDistance = Vector3.Distance(point, currentPosition);
                if (sampleDistance < distance)
                {
                    distance = sampleDistance;
                }
                spot += 0.05f;
            }

            return distance;
        }
    }
}
