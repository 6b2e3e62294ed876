using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an interaction that plays a review block, usually for incorrect dataset items
    /// </summary>
    public class PlayReviewBlock : InstructionAction
    {
        /// <summary>
        /// Neither audio list is created here, so both stay null until assigned.
        /// </summary>
        private List<string> blockAdditionalAudio;
        private List<string> itemAdditionalAudio;
        private bool highlightItems;
        private bool wait;

        /// <summary>
        /// Gets or sets a collection of special audio sections to use when giving review guidance
        /// </summary>
        public List<string> BlockAdditionalAudio
        {
            // Holds audio names or keys as strings, not media objects.
            get { return this.blockAdditionalAudio; }
            set { this.blockAdditionalAudio = value; }
        }

        /// <summary>
        /// Gets or sets a collection of audio that should be played after each item in the review block
        /// </summary>
        public List<string> ItemAdditionalAudio
        {
            // Holds audio names or keys as strings, not media objects.
            get { return this.itemAdditionalAudio; }
            set { this.itemAdditionalAudio = value; }
        }

        /// <summary>
        /// Defines a flag that determines if during the review the elements of the block should be highlighted as they are read
        /// </summary>
        public bool HighlightItems
        {
            // Defaults to false, so items are not highlighted unless this is set.
            get { return this.highlightItems; }
            set { this.highlightItems = value; }
        }

        /// <summary>
        /// Defines a flag that determines if the system should wait for the action to finish or not
        /// </summary>
        public bool Wait
        {
            // Defaults to false, so later actions do not wait for the review.
            get { return this.wait; }
            set { this.wait = value; }
        }
    }
}
