/*
 * Converts between an 800x600 stage space with its origin at the top left and y pointing down, and
 * a centred space with y pointing up.
 */
using QuaviTix;
using UnityEngine;

namespace ValneRex.Framework
{
    public static class PointVectorExtensions
    {
        public static Vector2 ToVector3(this Point point)
        {
            // Returns a Vector2: stage (0,0) becomes (-400,300), and (400,300) becomes (0,0).
            return new Vector2((float)(-400.0 + point.X), (float)(300.0 - point.Y));
        }

        public static Point ToCommonPoint(this Vector3 vector, bool noParent = true)
        {
            // With noParent this inverts ToVector3, so (-400,300) gives (0,0); otherwise only y is
            // flipped, with no offset.
            if (noParent) return new Point(vector.x + 400f, 300f - vector.y);
            return new Point(vector.x, -1f * vector.y);
        }

        public static Point AdjustClickPointToBeUnityStyle(this Point point, int height)
        {
            // Truncates X and the flipped Y to integers: with height 600, (10.7,100.2) gives
            // (10,499).
            return new Point(
                (double) ((int) point.X + 0),
                (double) (int) (height - point.Y + 0)
                );
        }

        /// <summary>
        /// Converts a point on the 800x600 stage to a world point through the main camera, without the ortho call.
        /// </summary>
        public static Vector3 ILPointToUnityPoint(this Vector3 point)
        {
            // Maps the stage to 0–1 viewport space with y flipped; z passes through as the
            // distance from the camera.
            var viewportPoint = new Vector3(point.x / 800f, (600f - point.y) / 600f, point.z);
            var worldPoint = Camera.main.ViewportToWorldPoint(viewportPoint);
            // Throws if no camera is tagged as main; the projected z is replaced by the input z.
            return new Vector3(worldPoint.x, worldPoint.y, point.z);
        }
    }
}
