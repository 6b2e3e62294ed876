using QuaviTix;
using ValneRex.Enum;

namespace ValneRex.Framework
{
    /// <summary>
    /// Definse the structure for an instruction that resizes a graphic
    /// </summary>
    public class ResizeGraphic : InstructionAction
    {
        /// <summary>
        /// Both size inputs default to zero, which the property comments treat as ignored.
        /// </summary>
        private double scaleFactor;
        private Point scaleDimensions;
        /// <summary>
        /// Defaults to 0 and is not range checked.
        /// </summary>
        private int milliseconds;
        /// <summary>
        /// Defaults to false, so later actions do not wait for the resize.
        /// </summary>
        private bool wait;
        private EaseType easeType;

        /// <summary>
        /// Defines the scale factor by which the resize should scale the image. If this value is 0, we should ignore it.
        /// 1 is 100% of its size, 0.5 would be 50%, and 1.5 would be 150%
        /// </summary>
        public double ScaleFactor
        {
            // Example: a 200-pixel-wide image becomes 100 at 0.5 and 300 at 1.5. Negative values
            // are not rejected here.
            get { return this.scaleFactor; }
            set { this.scaleFactor = value; }
        }

        /// <summary>
        /// Defines the x,y values to which to use to scale the image.  If these values are 0, 0, we should ignore them.
        /// These values override the scale factor (the scale factor will be ignored)
        /// </summary>
        public Point ScaleDimensions
        {
            // Any value other than 0, 0 takes precedence over ScaleFactor, so setting both means
            // the factor has no effect.
            get { return this.scaleDimensions; }
            set { this.scaleDimensions = value; }
        }

        /// <summary>
        /// Defines the amount of time to use during the resize if it is to occur more slowly
        /// than an instant change of the dimensions
        /// </summary>
        public int Milliseconds
        {
            get { return this.milliseconds; }
            set { this.milliseconds = value; }
        }

        /// <summary>
        /// Defines a flag that determines if further commands should wait for this to execute or run immediately
        /// </summary>
        public bool Wait
        {
            get { return this.wait; }
            set { this.wait = value; }
        }

        /// <summary>
        /// Defines the type of easing to use for the resize
        /// </summary>
        public EaseType EaseType
        {
            get
            {
                return this.easeType;
            }
            set
            {
                this.easeType = value;
            }
        }
    }
}
