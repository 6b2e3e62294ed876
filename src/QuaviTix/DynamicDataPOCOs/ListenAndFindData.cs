using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Listen and Find dataset: its questions (one item to drag each), the hot spots the
    /// items are dropped on and the distractor audio. The lists start empty.
    /// </summary>
    public class ListenAndFindData
    {
        public string Dataset { get; set; }

        public List<ListenAndFindQuestionData> Answers { get; set; }

        public List<Point> HotSpots { get; set; }

        public List<ListenAndFindDistractorData> Distractors { get; set; }

        public ListenAndFindData()
        {
            Answers = new List<ListenAndFindQuestionData>();
            HotSpots = new List<Point>();
            Distractors = new List<ListenAndFindDistractorData>();
        }
    }
}
