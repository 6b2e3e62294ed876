namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Listen and Find question: the item to find, the media names of its graphics and
    /// audio, and the size of its hot spot. A media name left null has no media.
    /// </summary>
    public class ListenAndFindQuestionData
    {
        public string Target { get; set; }

        public string TargetGraphic { get; set; }

        public string HilightedHotSpotGraphic { get; set; }

        public string QuestionAudio { get; set; }

        public string QuestionAudio2 { get; set; }

        public string CorrectAudio { get; set; }

        public string IncorrectItemAudio { get; set; }

        public string IncorrectLocationAudio { get; set; }

        public int Radius { get; set; }

        /// <summary>
        /// The scale of the item when it is dropped on its hot spot.
        /// </summary>
        public double DropPercent { get; set; }

        /// <summary>
        /// How many conversation clips follow this question.
        /// </summary>
        public int ConversationCount { get; set; }
    }
}
