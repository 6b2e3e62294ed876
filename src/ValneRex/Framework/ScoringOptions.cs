namespace ValneRex.Framework
{
    /// <summary>
    /// Defines the options for the Scoring Options structure
    /// </summary>
    public class ScoringOptions
    {
        /// <summary>
        /// All fields keep their default values (false and 0) until set, so scoring is off by
        /// default.
        /// </summary>
        private bool scores;
        private bool awardsBoosterBits;
        /// <summary>
        /// Defaults to 0 when never assigned. No range check is made here, so the value is used
        /// exactly as assigned.
        /// </summary>
        private int redBoosterBitOnAttempt;
        private bool missedQuestionsAreIncorrect;

        /// <summary>
        /// Gets or sets a flag that determines if scores are being counted
        /// </summary>
        public bool Scores
        {
            // Plain flag with no side effects; setting it does not touch the booster bit settings
            // below.
            get { return this.scores; }
            set { this.scores = value; }
        }

        /// <summary>
        /// Gets or sets a flag that provides access to if booster bits are awarded
        /// </summary>
        public bool AwardsBoosterBits
        {
            get { return this.awardsBoosterBits; }
            set { this.awardsBoosterBits = value; }
        }

        /// <summary>
        /// Gets or sets the attempt on which a red booster bit is awarded (usually indicating the third attempt)
        /// </summary>
        public int RedBoosterBitOnAttempt
        {
            get { return this.redBoosterBitOnAttempt; }
            set { this.redBoosterBitOnAttempt = value; }
        }

        /// <summary>
        /// Gets or sets a flag that determines if missed questions are considered incorrect
        /// </summary>
        public bool MissedQuestionsAreIncorrect
        {
            get { return this.missedQuestionsAreIncorrect; }
            set { this.missedQuestionsAreIncorrect = value; }
        }
    }
}
