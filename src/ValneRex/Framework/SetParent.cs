using QuaviTix;

namespace ValneRex.Framework
{
    /// <summary>
    /// Sets the parent for the given object to a different parent, which will
    /// use a new location
    /// </summary>
    public class SetParent : InstructionAction
    {
        /// <summary>
        /// Starts at the default value of Point, and the parent starts null.
        /// </summary>
        private Point targetLocation;
        private string parent;

        /// <summary>
        /// Defines the new target location 
        /// </summary>
        public Point TargetLocation
        {
            get { return this.targetLocation; }
            set { this.targetLocation = value; }
        }

        /// <summary>
        /// Defines the new parent
        /// </summary>
        public string Parent
        {
            // The parent is named by a string key, not held as an object reference.
            get { return this.parent; }
            set { this.parent = value; }
        }
    }
}
