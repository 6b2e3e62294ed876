/*
 * Creates the single targets and options of a drag-and-drop component. Each is built from two data
 * objects of the same type, text formatting and an activity timer factory.
 */
using ValneRex.Components.CommonData;
using ValneRex.Sprites;

namespace ValneRex.Factory.DragAndDropComponent
{
    public interface IDragAndDropItemFactory
    {
        /// <summary>
        /// Both data parameters are IDragAndDropTargetData, so neither type can stand in for the
        /// other; the caller must put the assessment item first. The second formatting and the
        /// parent sprite default to null.
        /// </summary>
        IDragAndDropTarget CreateTarget(IDragAndDropTargetData assessmentItemData, IDragAndDropTargetData targetOptionsData,
                                                       ITextFormattingData textFormattingData, IActivityTimerFactory activityTimerFactory,
                                                       ITextFormattingData additionalTextFormattingData = null,
                                                       ISprite parent = null);
    
        /// <summary>
        /// Takes the same parameters as CreateTarget, with option data in place of target data and
        /// the same optional trailing parameters.
        /// </summary>
        IDragAndDropOption CreateOption(IDragAndDropOptionData assessmentItemData, IDragAndDropOptionData optionsOptionData,
                                                       ITextFormattingData textFormattingData, IActivityTimerFactory activityTimerFactory,
                                                       ITextFormattingData additionalTextFormattingData = null,
                                                       ISprite parent = null);
    }
}
