/*
 * Builds a drag-and-drop component from lists of target and option data, a skill name and
 * component settings. These are the same types the drag-and-drop data factory's methods return.
 */
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using System.Collections.Generic;

namespace ValneRex.Factory.DragAndDropComponent
{
    public interface IDragAndDropComponentFactory
    {
		IDragAndDropComponent Create(List<IDragAndDropTargetData> targets, List<IDragAndDropOptionData> options,
                                                    string skillName, IDragAndDropComponentData dragAndDropComponentData);
    }
}
