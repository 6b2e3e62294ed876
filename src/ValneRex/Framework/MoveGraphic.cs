using System;
using QuaviTix;
using ValneRex.Enum;

namespace ValneRex.Framework
{
    /// <summary>
    /// Moves a graphic from one location to its new target location
    /// </summary>
    public class MoveGraphic : InstructionAction
    {
        /// <summary>
        /// Defaults to the default value of Point until assigned.
        /// </summary>
        private Point targetLocation;
        /// <summary>
        /// Defaults to 0, and no check stops 0 or negative durations. MoveText inherits every
        /// member here, so changes also affect text moves.
        /// </summary>
        private int milliseconds;
        /// <summary>
        /// Defaults to false, so later actions do not wait for the move.
        /// </summary>
        private bool wait;
        /// <summary>
        /// Defaults to the first EaseType value.
        /// </summary>
        private EaseType easeType;

        /// <summary>
        /// Defines the target location for the graphic
        /// </summary>
        public Point TargetLocation
        {
            get { return this.targetLocation; }
            set { this.targetLocation = value; }
        }

        /// <summary>
        /// Defines the amount of time this graphic should take to move
        /// </summary>
        public int Milliseconds
        {
            get { return this.milliseconds; }
            set { this.milliseconds = value; }
        }

        /// <summary>
        /// Determines if we should pause further instruction execution until this instruction finishes
        /// </summary>
        public bool Wait
        {
            get { return this.wait; }
            set { this.wait = value; }
        }

        /// <summary>
        /// Defines the type of easing to use for the move
        /// </summary>
        public ValneRex.Enum.EaseType EaseType
        {
            get { return this.easeType; }
            set { this.easeType = value; }
        }
    }
}
