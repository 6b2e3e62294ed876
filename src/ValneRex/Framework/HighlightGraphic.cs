namespace ValneRex.Framework
{
    /// <summary>
    /// Sets a graphics value to be highlighted (glowing) versus the normal value
    /// </summary>
    public class HighlightGraphic : InstructionAction
    {
        /// <summary>
        /// Defaults to false, so by default the action adds the highlight.
        /// </summary>
        private bool clearHighlight;

        /// <summary>
        /// Determines if the system should remove the highlight graphic of 
        /// this item or introduce its highlight graphic
        /// </summary>
        public bool ClearHighlight
        {
            get { return this.clearHighlight; }
            set { this.clearHighlight = value; }
        }
    }
}
