namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A Newsbreak dataset: the news article (title, text, byline, date, photo caption) and its
    /// main-idea question: the prompt, the correct answer, three distractors and the skill scored.
    /// </summary>
    public class NewsbreakDataPOCOs
    {
        public string ArticleTitle { get; set; }
        public string ArticleText { get; set; }
        public string ArticleByline { get; set; }
        public string ArticlePublicationDate { get; set; }
        public string PhotoCaption { get; set; }
        public string SkillName { get; set; }
        public string QuestionPrompt { get; set; }
        public string CorrectAnswer { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string Distractor3 { get; set; }
    }
}
