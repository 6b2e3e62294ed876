/*
 * Holds one movement path, made of a start, an end and two control points, along with speed,
 * repeat count, group and the delay before the next path, and works out its shape when it is
 * built. The straight-line and circle constructors fill in the control points and forward to the
 * full constructor, which is the only one that calls DeterminePathType. PathType has a private
 * setter and is not recomputed when points change through the public setters. The parameterless
 * constructor leaves it at its default.
 */
namespace QuaviTix {
    public class PathInfo {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public Point MidPoint1 { get; set; }
        public Point MidPoint2 { get; set; }
        public float Speed { get; set; }
        public int Repeat { get; set; }
        public float DelayNextSequenceSeconds { get; set; } // delay is in seconds
        public int Group { get; set; } // -1 is no group
        public PathType PathType { private set; get; }

        public PathInfo() { }

        // Straight Line Path
        public PathInfo(Point startPoint, Point endPoint, int repeat, float speed = 7, int group = -1, float delayBeforeNextPath = 0)
            : this(startPoint, endPoint, new Point(0, 0), new Point(0, 0), repeat, speed, group, delayBeforeNextPath) { }

        // Circular Path
        public PathInfo(Point startAndEndPoint, float radius, int repeat, float speed = 7, int group = -1, float delayBeforeNextPath = 0)
            : this(startAndEndPoint, startAndEndPoint, new Point(startAndEndPoint.X, startAndEndPoint.Y + radius), new Point(0, 0), repeat, speed, group, delayBeforeNextPath) { }

        public PathInfo(Point startPoint, Point endPoint, Point midPoint1, Point midPoint2, int repeat, float speed = 2.0f,
            int group = -1, float delayBeforeNextPath = 0) {
            StartPoint = startPoint;
            EndPoint = endPoint;
            MidPoint1 = midPoint1;
            MidPoint2 = midPoint2;
            Repeat = repeat;
            DelayNextSequenceSeconds = delayBeforeNextPath;
            Speed = speed;
            Group = group;
            DeterminePathType();
        }

        /// <summary>
        /// Equal control points mark a line, and vertical is tested before horizontal, so a path
        /// whose start equals its end also counts as vertical. Otherwise, equal start and end
        /// points mean Circle, and anything else is Bezier.
        /// </summary>
        private void DeterminePathType() {
            if (MidPoint1 == MidPoint2) {
                if (StartPoint.X == EndPoint.X) {
                    PathType = PathType.VerticalLine;
                } else if (StartPoint.Y == EndPoint.Y) {
                    PathType = PathType.HorizontalLine;
                } else {
                    PathType = PathType.SlopedLine;
                }
            } else if (StartPoint == EndPoint) {
                PathType = PathType.Circle;
            } else {
                PathType = PathType.Bezier;
            }
        }

        public PathInfo Clone()
        {
            // Builds the copy through the full constructor, so its PathType is recomputed from the
            // copied values.
            return new PathInfo(StartPoint, EndPoint, MidPoint1, MidPoint2, Repeat, Speed, Group, DelayNextSequenceSeconds);
        }
    }
}
