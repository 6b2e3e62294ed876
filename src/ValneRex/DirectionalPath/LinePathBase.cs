/*
 * Straight-line motion shared by the horizontal, vertical and sloped paths. The constructor stores
 * the segment's bounding box and a unit direction vector. Each GetNextPosition call moves the
 * given position Speed units along that direction.
 */
using UnityEngine;

namespace ValneRex.DirectionalPath
{
    public abstract class LinePathBase : PathBase
    {
        private readonly float _yStepAmount;
        private readonly float _xStepAmount;

        protected float YMin { get; private set; }
        
        protected float YMax { get; private set; }

        protected float XMin { get; private set; }

        protected float XMax { get; private set; }

        protected LinePathBase(float speed, Vector3 startVector, Vector3 endVector) 
            : base(speed, startVector, endVector)
        {
            YMin = Mathf.Min(startVector.y, endVector.y);
            YMax = Mathf.Max(startVector.y, endVector.y);
            XMin = Mathf.Min(startVector.x, endVector.x);
            XMax = Mathf.Max(startVector.x, endVector.x);

            var hypotenuse = Vector3.Distance(StartVector, EndVector);
            // A zero-length segment gets zero steps, so the position never moves.
            if (hypotenuse > 0)
            {
                // Dividing by the length gives a unit direction. For example, start (0,0) and end
                // (3,4) give steps 0.6 and 0.8, so with Speed 10 a call moves by (6,8).
                _xStepAmount = (EndVector.x - StartVector.x)/hypotenuse;
                _yStepAmount = (EndVector.y - StartVector.y)/hypotenuse;
            }
            else
            {
                _xStepAmount = _yStepAmount = 0f;
            }
        }

        public override Vector3 GetNextPosition(Vector3 currentPosition)
        {
            var newVector = currentPosition;

            newVector.y += Speed*_yStepAmount;
            newVector.x += Speed*_xStepAmount;

            // The end is reached when both y and x sit on or beyond an edge of the box. On a
            // horizontal line YMin equals YMax, so the y test always holds and x alone decides.
            // The returned position is not clamped, so it may overshoot the end.
            if ((newVector.y <= YMin || newVector.y >= YMax) &&
                (newVector.x <= XMin || newVector.x >= XMax))
            {
                FirePathEndedEvent();
            }

            return newVector;
        }
    }
}
