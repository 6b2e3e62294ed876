namespace ValneRex.Framework
{
    /// <summary>
    /// Defines the options for the ProgressDotOptions structure. Inherits from the ProgressOptions class.
    /// </summary>
    public class ProgressDotOptions : ProgressOptions
    {
        /// <summary>
        /// Defaults to 0 until set; the setter accepts any value, including negatives, without
        /// checking.
        /// </summary>
        private int dotSpacing;

        /// <summary>
        /// Gets or sets the spacing between dots.
        /// </summary>
        public int DotSpacing
        {
            get { return this.dotSpacing; }
            set { this.dotSpacing = value; }
        }
    }
}
