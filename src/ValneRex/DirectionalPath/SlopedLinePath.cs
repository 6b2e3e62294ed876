/*
 * Measures the distance from a point to a sloped segment in the x-y plane. It projects the point
 * onto the line through both ends, then clamps the projection into the segment's bounding box.
 */
using UnityEngine;

namespace ValneRex.DirectionalPath
{
    public class SlopedLinePath : LinePathBase
    {
        public SlopedLinePath(float speed, Vector3 startVector, Vector3 endVector) : base(speed, startVector, endVector)
        {
        }

        public override float GetDistanceToClosestPoint(Vector3 currentPosition)
        {
            var ap = new Vector3(currentPosition.x - StartVector.x, currentPosition.y - StartVector.y);
            var ab = new Vector3(EndVector.x - StartVector.x, EndVector.y - StartVector.y);
            var denom = Mathf.Pow(ab.x, 2) + Mathf.Pow(ab.y, 2);
            var num = ap.x * ab.x + ap.y * ab.y;
            // This is the projection parameter along start to end. For example, start (0,0), end
            // (2,2) and point (2,0) give num 4 and denom 8. That yields 0.5, so the closest point
            // is (1,1) at distance about 1.41.
            var dist = num / denom;

            var closestPoint = new Vector3(StartVector.x + (ab.x*dist), StartVector.y + (ab.y*dist));

            // Clamping each coordinate to the box pulls a projection that falls past either end
            // back onto that endpoint, because the segment runs corner to corner.
            if (closestPoint.x < XMin)
            {
                closestPoint.x = XMin;
            }
            if (closestPoint.x > XMax)
            {
                closestPoint.x = XMax;
            }
            if (closestPoint.y < YMin)
            {
                closestPoint.y = YMin;
            }
            if (closestPoint.y > YMax)
            {
                closestPoint.y = YMax;
            }

            return Vector3.Distance(currentPosition, closestPoint);
        }
    }
}
