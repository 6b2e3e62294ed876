/*
 * Holds one dataset's content as four lists of screen data: one for each screen kind, plus
 * instruction-set text values.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    public class ScreenDatasetData
    {
        public List<MultipleChoiceData> MultipleChoiceData { get; set; }
        public List<DragAndDropData> DragAndDropData { get; set; }
        public List<SentenceBuilderData> SentenceBuilderData { get; set; }
        public List<InstructionSetTextValue> InstructionSetTextValues { get; set; }

        /// <summary>
        /// Every list starts empty rather than null, so callers can add to or iterate a list that
        /// is never assigned.
        /// </summary>
        public ScreenDatasetData()
        {
            MultipleChoiceData = new List<MultipleChoiceData>();
            DragAndDropData = new List<DragAndDropData>();
            SentenceBuilderData = new List<SentenceBuilderData>();
            InstructionSetTextValues = new List<InstructionSetTextValue>();
        }
    }
}
