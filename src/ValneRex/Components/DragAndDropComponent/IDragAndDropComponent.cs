/*
 * Drag-and-drop assessment component exposing typed target and option lists and whether movement
 * started.
 */
using QuaviTix;
using ValneRex.Components.CommonData;
using System.Collections.Generic;

namespace ValneRex.Components.DragAndDropComponent
{
	public interface IDragAndDropComponent: IAssessmentComponent
	{
		List<IDragAndDropTarget> TestTargets { get; }

		List<IDragAndDropOption> TestOptions { get; }

		bool MovementStarted { get; }
	}
}
