namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// The kinds of a question item ("QuestionItemType" in the data), numbered as QuestionItemType:
    /// the question, its right answer, a wrong answer, a custom field of the word and one of the
    /// skill.
    /// </summary>
    public enum QuestionInfoItemType
    {
        QuestionForm = 0,
        CorrectAnswer = 2,
        Distractor = 3,
        WordCustomField = 4,
        SkillIdCustomField = 6
    }
}
