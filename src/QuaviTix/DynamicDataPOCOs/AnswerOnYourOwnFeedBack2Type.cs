namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The kind of feedback an AnswerOnYourOwn question gives after a second wrong answer.
    /// </summary>
    public enum AnswerOnYourOwnFeedBack2Type
    {
        None,
        Words,
        Sentence,
        Graphic
    }
}
