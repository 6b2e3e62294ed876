/*
 * Measures the distance from a point to a vertical segment. Above or below the y range, it returns
 * the distance to the top or bottom endpoint; XMax equals the line's x here. Within the range, it
 * returns only the horizontal offset.
 */
using UnityEngine;

namespace ValneRex.DirectionalPath
{
    public class VerticalLinePath : LinePathBase
    {
        public VerticalLinePath(float speed, Vector3 startVector, Vector3 endVector) : base(speed, startVector, endVector)
        {
        }

        public override float GetDistanceToClosestPoint(Vector3 currentPosition)
        {
            float distance;

            if (currentPosition.y > YMax)
            {
                distance = Vector3.Distance(new Vector3(XMax, YMax), currentPosition);
            }
            else if(currentPosition.y < YMin)
            {
                distance = Vector3.Distance(new Vector3(XMax, YMin), currentPosition);
            }
            else
            {
                distance = Mathf.Abs(currentPosition.x - StartVector.x);
            }

            return distance;
        }
    }
}
