namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// The kinds of a TuneIn question item, numbered as QuestionItemType numbers them (question 0,
    /// answer 1, distractor 3, scaffolding information 4, skill 6, dataset name 7); the grade
    /// level takes the free number 5.
    /// </summary>
    public enum TuneInQuestionItemType
    {
        Question = 0,
        CorrectAnswer = 1,
        Distractor = 3,
        Info = 4,
        Grade = 5,
        SkillCategory = 6,
        DatasetName = 7
    }
}
