using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Listen Up dataset read from data: its number and its questions in data order. The
    /// question list starts empty.
    /// </summary>
    public class ListenUpDataPOCOs
    {
        public int Dataset { get; set; }

        public List<ListenUpQuestionData> QuestionData { get; set; }

        public ListenUpDataPOCOs()
        {
            QuestionData = new List<ListenUpQuestionData>();
        }
    }
}
