namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// Used to determine whether a question
    /// is multiple choice, Drag and Drop or Sentence Builder
    /// </summary>
    public enum AssessmentType
    {
        /// <summary>
        /// The multiple choice
        /// </summary>
        MultipleChoice,

        /// <summary>
        /// The drag and drop
        /// </summary>
        DragAndDrop,

        /// <summary>
        /// Sentence builder
        /// </summary>
        SentenceBuilder
    }
}
