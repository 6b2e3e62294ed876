/*
 * Adds a TargetID string to the shared drag-and-drop item data.
 */
namespace Assets.Source.Framework.Components.CommonData
{
    public class DragAndDropOptionPOCO : DragAndDropItemPOCO
    {
        public string TargetID { get; set; }
    }
}
