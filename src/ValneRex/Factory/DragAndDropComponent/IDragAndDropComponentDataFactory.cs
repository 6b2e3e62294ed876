/*
 * Declares parsing of a JSON string into drag-and-drop component settings, a list of target data
 * or a list of option data, each from its own call.
 */
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using System.Collections.Generic;

namespace ValneRex.Factory.DragAndDropComponent
{
    public interface IDragAndDropComponentDataFactory
    {
    	IDragAndDropComponentData Create(string json);
        List<IDragAndDropTargetData> CreateTargetsData(string json);
		List<IDragAndDropOptionData> CreateOptionsData(string json);
}
}
