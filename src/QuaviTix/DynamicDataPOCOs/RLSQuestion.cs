namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A RecognizeLetterSounds question: the letters whose sound is asked for (Target) and two
    /// distractors; the learner picks the speaker that plays the target's sound.
    /// </summary>
    public class RLSQuestion
    {
        /// <summary>
        /// The target's letters, shown for the question.
        /// </summary>
        public string Letters
        {
            get { return Target.Letters; }
        }

        public RLSChoice Target { get; set; }
        public RLSChoice Distractor1 { get; set; }
        public RLSChoice Distractor2 { get; set; }
    }
}
