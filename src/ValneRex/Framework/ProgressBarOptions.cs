using ValneRex.Enum;
using QuaviTix;

namespace ValneRex.Framework
{
    /// <summary>
    /// Adds bar-specific settings to the shared progress options. Length runs along the chosen
    /// orientation, and Width is the bar's breadth across it.
    /// </summary>
    public class ProgressBarOptions : ProgressOptions
    {
        /// <summary>
        /// The orientation of the progress bar
        /// </summary>
        public Orientation Orientation { get; set; }

        /// <summary>
        /// Length of the progress bar
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Width of the progress bar (breadth)
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Color of the background in the progress bar
        /// </summary>
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// The color of the actual progress in the progress bar
        /// </summary>
        public Color ForegroundColor { get; set; }

        /// <summary>
        /// Shall we show the uncompleted progress also?
        /// </summary>
        public bool ShowUncompletedProgress { get; set; }
    }
}
