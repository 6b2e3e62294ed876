namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Data for drag and drop option. 
    /// </summary>
    public interface IDragAndDropOptionData : IDragAndDropItemData
    {
        /// <summary>
        /// The id of the target to which the option matches.
        /// </summary>
        string TargetID { get; set; }
    }
}
