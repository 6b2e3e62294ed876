using QuaviTix;

namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Data shared by drag-and-drop options and targets.
    /// </summary>
    public interface IDragAndDropItemData : IAssessmentItemData
    {
        /// <summary>
        /// Start location from which the option ends if it is incorrect and the
        /// MoveOptionToStartOnIncorrect flag is true.
        /// </summary>
        Point StartLocation { get; set; }
    }
}
