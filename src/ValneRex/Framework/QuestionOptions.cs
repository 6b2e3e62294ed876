namespace ValneRex.Framework
{
    /// <summary>
    /// Defines global options that are relative to questions such as 
    /// how to handle missed questions, etc.
    /// </summary>
    public class QuestionOptions
    {
        /// <summary>
        /// Defaults to 0 until set.
        /// </summary>
        private int numCorrectSwitch;
        /// <summary>
        /// Both limits are nullable: null means no value was given, which is not the same as a
        /// limit of 0.
        /// </summary>
        private int? maxCorrectLimit;
        private int? maxQuestionIterations;
        /// <summary>
        /// Defaults to false, so questions keep their order unless this is set.
        /// </summary>
        private bool randomizeQuestions;

        /// <summary>
        /// Defines the number correct to switch from guided to timed for the dataset
        /// </summary>
        public int NumCorrectSwitch
        {
            get { return this.numCorrectSwitch; }
            set { this.numCorrectSwitch = value; }
        }

        /// <summary>
        /// The maximum number that can be correct for an activity
        /// </summary>
        public int? MaxCorrectLimit
        {
            // Callers must check HasValue before using this limit.
            get { return this.maxCorrectLimit; }
            set { this.maxCorrectLimit = value; }
        }

        /// <summary>
        /// The maximum number of iterations that can be used for a given dataset
        /// </summary>
        public int? MaxQuestionIterations
        {
            // Null means no iteration limit was given; 0 is a separate, real value.
            get { return this.maxQuestionIterations; }
            set { this.maxQuestionIterations = value; }
        }

        /// <summary>
        /// Defines a flag for determining whether questions should be randomized or not
        /// </summary>
        public bool RandomizeQuestions
        {
            get { return this.randomizeQuestions; }
            set { this.randomizeQuestions = value; }
        }
    }
}
