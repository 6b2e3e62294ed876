namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an action for playing a piece of audio
    /// </summary>
    public class PlayAudio : InstructionAction
    {
        /// <summary>
        /// Both keys start null, meaning no highlight and no text id unless set.
        /// </summary>
        private string highlight;
        string highlightTextId;
        /// <summary>
        /// Defaults to 0; no range is enforced on the glow amount.
        /// </summary>
        private float glow;
        /// <summary>
        /// Defaults to false, so later actions do not wait for the audio unless this is set.
        /// </summary>
        private bool wait;

        /// <summary>
        /// A key to the highlight graphic
        /// </summary>
        public string Highlight
        {
            get { return this.highlight; }
            set { this.highlight = value; }
        }

        /// <summary>
        /// Defines the text id for a helper text icon, if it should be highlighted
        /// as part of a readback (such as for ½)
        /// </summary>
        public string HighlightTextId
        {
            get { return this.highlightTextId; }
            set { this.highlightTextId = value; }
        }

        /// <summary>
        /// Defines the amount of glow to use when using the highlight graphic
        /// </summary>
        public float Glow
        {
            get { return this.glow; }
            set { this.glow = value; }
        }

        /// <summary>
        /// Determines if later instructions should wait for this action to finish before executing
        /// </summary>
        public bool Wait
        {
            get { return this.wait; }
            set { this.wait = value; }
        }
    }
}
