namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One FireBall question: a word that holds the word part and two that do not.
    /// </summary>
    public class FireBallQuestionData
    {
        public string Target { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
    }
}
