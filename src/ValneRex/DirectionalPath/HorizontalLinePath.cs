/*
 * Measures the distance from a point to a horizontal segment. Left or right of the segment's x
 * range, it returns the straight distance to the nearer endpoint. Within the range, it returns
 * only the vertical offset from the line's y.
 */
using UnityEngine;

namespace ValneRex.DirectionalPath
{
    public class HorizontalLinePath : LinePathBase
    {
        public HorizontalLinePath(float speed, Vector3 startVector, Vector3 endVector) : base(speed, startVector, endVector)
        {
        }

        public override float GetDistanceToClosestPoint(Vector3 currentPosition)
        {
            float distance;
            if (currentPosition.x > XMax)
            {
                distance = Vector3.Distance(new Vector3(XMax, YMax), currentPosition);
            }
            else if (currentPosition.x < XMin)
            {
                distance = Vector3.Distance(new Vector3(XMin, YMax), currentPosition);
            }
            else
            {
                distance = Mathf.Abs(currentPosition.y - StartVector.y);
            }
            return distance;
        }
    }
}
