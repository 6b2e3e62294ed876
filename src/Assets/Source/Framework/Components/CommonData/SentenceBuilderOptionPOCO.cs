/*
 * Adds no members, only a distinct type over drag-and-drop option data.
 */
namespace Assets.Source.Framework.Components.CommonData
{
    public class SentenceBuilderOptionPOCO : DragAndDropOptionPOCO
    {
    }
}
