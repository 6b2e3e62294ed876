/*
 * Extends the shared option flags with drag-and-drop settings: snapping, return to start on
 * incorrect, shuffled targets, several options per target, hover highlight, movement, target
 * columns and stacking.
 */
using QuaviTix;
using ValneRex.Components.CommonData;

namespace ValneRex.Components.DragAndDropComponent
{
	public interface IDragAndDropComponentOptionsData: IAssessmentComponentOptionsData
	{
		bool SnapOptionOnTarget { get; set; }
		bool MoveOptionToStartOnIncorrect { get; set; }
		bool ShuffleTargets { get; set;}
		bool MultipleOptionsPerTarget { get; set; }
		bool HighlightTargetOnHover { get; set; }
		bool EnableOptionMovement { get; set;}
		int MaxTargetColumns { get; set; }
		bool SpecifyOptionLocationOnTarget { get; set; }
		bool StackOptionsOnTarget { get; set; }
		bool UseDistanceTargetSelection { get; set; }
	}
}
