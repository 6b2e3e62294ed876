using QuaviTix;

namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Target data that adds where a dropped option is shown.
    /// </summary>
    public interface IDragAndDropTargetData : IDragAndDropItemData
    {
        /// <summary>
        /// Gets or sets the location where the option is shown when the option has been dropped.
        /// </summary>
        Point DroppedOptionLocation { get; set; }
    }
}
