/*
 * Drag-and-drop item data plus a Point recording DroppedOptionLocation.
 */
using QuaviTix;

namespace Assets.Source.Framework.Components.CommonData
{
    public class DragAndDropTargetPOCO : DragAndDropItemPOCO
    {
        public Point DroppedOptionLocation { get; set; }
    }
}
