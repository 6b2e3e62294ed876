using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// Answers can only be used in multiple-choice scenarios. Use the DragAndDrop version for other activities.
    /// </summary>
    public class AnswerItemData : AssessmentItemData, IAnswerData
    {
        /// <summary>
        /// Defaults to false, so an answer counts as wrong unless marked correct.
        /// </summary>
        public bool IsCorrect { get; set; }
    }
}
