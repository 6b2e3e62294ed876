namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// Answers can only be used in multiple-choice scenarios. Use the DragAndDrop version for other activities.
    /// </summary>
    public class AssessmentItemAnswerPOCO : AssessmentItemPOCO
    {
        /// <summary>
        /// Defaults to false, matching AnswerItemData.IsCorrect.
        /// </summary>
        public bool IsCorrect { get; set; }
    }
}
