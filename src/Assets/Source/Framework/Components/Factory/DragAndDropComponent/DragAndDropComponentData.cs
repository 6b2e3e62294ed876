/*
 * Settable container for the data a drag-and-drop component is built from: target and option data,
 * location and size, assessment options, and three separate text formats for main, additional and
 * target text.
 */
using QuaviTix;
 
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;

namespace Assets.Source.Framework.Components.Factory.DragAndDropComponent
{
    public class DragAndDropComponentData : IDragAndDropComponentData
    {
        
        public ITextFormattingData AdditionalTextFormattingData { get; set; }
        public IDragAndDropTargetData TargetOptions { get; set; }
        public IDragAndDropOptionData OptionOptions { get; set; }

        public Point Location { get; set; }
        /// <summary>
        /// Size is held as a Point, like Location.
        /// </summary>
        public Point Size { get; set; }

        public IAssessmentComponentOptionsData ComponentOptionsData { get; set; }
        public ITextFormattingData TextFormattingData { get; set; }
        public ITextFormattingData TargetTextFormattingData { get; set; }
    }
}
