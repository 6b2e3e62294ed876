namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A ResponseToText dataset: the book the learner reads (its title and Lexile level name its
    /// book data file), the grade level, the kind of passage ("informational", "fiction"), which
    /// names the prompts' audio, and the writing prompt.
    /// </summary>
    public class ResponseToTextDataPOCOs
    {
        public int Dataset { get; set; }
        public string BookTitle { get; set; }
        public int LexileLevel { get; set; }
        public int GradeLevel { get; set; }
        public string PassageType { get; set; }
        public string PromptText { get; set; }
    }
}
