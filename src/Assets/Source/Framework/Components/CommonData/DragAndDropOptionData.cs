namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// This is an option in a falling items scenario, drag and drop activity, or a sentence builder blank
    /// </summary>
    public class DragAndDropOptionData : DragAndDropItemData, ValneRex.Components.CommonData.IDragAndDropOptionData
    {
        /// <summary>
        /// Holds an ID string. It is null until set and is inherited by sentence builder options.
        /// </summary>
        public string TargetID { get; set; }

    }
}
