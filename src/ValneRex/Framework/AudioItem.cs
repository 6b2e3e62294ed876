namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an Audio (references Audio media) instance
    /// </summary>
    public class AudioItem
    {
        /// <summary>
        /// Both references start null. A null DatasetInfo marks audio that is not dataset specific.
        /// </summary>
        private AudioMedia audioMedia;
        private DatasetInfo datasetInfo;
        private bool restrictToFirstTimeThrough;

        /// <summary>
        /// Defines the clip that the audio instance references
        /// </summary>
        public AudioMedia AudioMedia
        {
            // Holds a reference to the media object; changes made to that object are seen through
            // this item.
            get { return this.audioMedia; }
            set { this.audioMedia = value; }
        }

        /// <summary>
        /// Defines dataset specific information, if the audio should be dataset specific, 
        /// it will contain dataset information. Otherwise, it will be null
        /// </summary>
        public DatasetInfo DatasetInfo
        {
            // When this is null, callers must not read Datasets from it.
            get { return this.datasetInfo; }
            set { this.datasetInfo = value; }
        }

        /// <summary>
        /// Defines a flag that determines if an audio item only plays the first time 
        /// through an interaction with a set of iterations only (ex. the script may say 
        /// "½ plus ½".  Then on each iteration would say something like "the answer" 
        /// plus the number, and then the number, so the instruction code would have 
        /// "the answer" as one instruction item to restrict to the first time through)
        /// </summary>
        public bool RestrictToFirstTimeThrough
        {
            // Defaults to false, so audio plays on every iteration unless this is set.
            get { return this.restrictToFirstTimeThrough; }
            set { this.restrictToFirstTimeThrough = value; }
        }
    }
}
