namespace ValneRex.Framework
{
    /// <summary>
    /// Sets the graphics value to be semi-transparent and flagged as visited
    /// </summary>
    public class GrayGraphic : InstructionAction
    {
        /// <summary>
        /// Defaults to false, so by default the action applies gray.
        /// </summary>
        private bool clearGray;

        /// <summary>
        /// If true, clears gray status, otherwise apply it
        /// </summary>
        public bool ClearGray
        {
            get { return this.clearGray; }
            set { this.clearGray = value; }
        }
    }
}
