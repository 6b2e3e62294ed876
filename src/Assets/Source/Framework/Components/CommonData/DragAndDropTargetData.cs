using QuaviTix;
using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// This is a target in a falling items scenario, drag and drop activity, or a sentence builder blank
    /// </summary>
    public class DragAndDropTargetData : DragAndDropItemData, IDragAndDropTargetData
    {
        /// <summary>
        /// A second point alongside the inherited StartLocation. Both stay default until set.
        /// </summary>
        public Point DroppedOptionLocation { get; set; }
    }
}
