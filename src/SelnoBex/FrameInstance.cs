namespace SelnoBex
{
    /// <summary>
    /// One raster piece placed in a frame. The matrix (A, B, C, D, Tx, Ty) takes a point of the
    /// piece, relative to its pivot, into frame space: x' = A x + C y + Tx, y' = B x + D y + Ty.
    /// </summary>
    public class FrameInstance
    {
        public FrameInstance()
        {
            A = 1;
            D = 1;
            Alpha = 1;
        }

        public int InstanceIndex { get; set; }

        public double A { get; set; }

        public double B { get; set; }

        public double C { get; set; }

        public double D { get; set; }

        public double Tx { get; set; }

        public double Ty { get; set; }

        /// <summary>
        /// Opacity from 0 to 1.
        /// </summary>
        public double Alpha { get; set; }
    }
}
