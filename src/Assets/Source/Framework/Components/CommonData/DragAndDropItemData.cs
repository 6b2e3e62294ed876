using QuaviTix;
using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// This doesn't correspond to 2011 product features. It is its own thing and not meant be used in the selectable table.
    /// This will be used by falling items, sentence builder, and drag and drop items.
    /// </summary>
    public class DragAndDropItemData : AssessmentItemData, IDragAndDropItemData
    {
        /// <summary>
        /// Default Point until set, and also inherited by target and option data.
        /// </summary>
        public Point StartLocation { get; set; }
    }
}
