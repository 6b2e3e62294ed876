using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines a bundle of audio items that are to be played back
    /// </summary>
    public class AudioInstructionBundle
    {
        /// <summary>
        /// Unlike AudioItems, this list is not created in the constructor, so it stays null until
        /// assigned.
        /// </summary>
        private List<int> datasets;
        private CommonTemplateActivityData.AudioPlayMethod playMethod;
        private List<AudioMedia> audioItems;

        /// <summary>
        /// Defines the datasets to be used for this audio instruction bundle
        /// </summary>
        public List<int> Datasets
        {
            get { return this.datasets; }
            set { this.datasets = value; }
        }

        /// <summary>
        /// Defines how the audio items should be played
        /// </summary>
        public CommonTemplateActivityData.AudioPlayMethod PlayMethod
        {
            get { return this.playMethod; }
            set { this.playMethod = value; }
        }

        /// <summary>
        /// Audio items to be played
        /// </summary>
        public List<AudioMedia> AudioItems
        {
            // The setter can replace the list with another list or with null.
            get { return this.audioItems; }
            set { this.audioItems = value; }
        }

        /// <summary>
        /// Creates an instance of an audio instruction bundle
        /// </summary>
        public AudioInstructionBundle()
        {
            // Only the item list is created here, starting empty; the other members keep their
            // defaults.
            AudioItems = new List<AudioMedia>();
        }
    }
}
