using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// This is a blank in a sentence builder scenario
    /// </summary>
    public class SentenceBuilderBlankData : DragAndDropTargetData, ISentenceBuilderBlankData
    {
        /// <summary>
        /// Text and audio for each side of the blank. All four default to null.
        /// </summary>
        public string BeforeBlank { get; set; }
        public string AfterBlank { get; set; }
        public string AfterAudio { get; set; }
        public string BeforeAudio { get; set; }
    }
}
