using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A WordMaze dataset: its number and its questions, in data order.
    /// </summary>
    public class WordMazeData
    {
        public int Dataset { get; set; }
        public List<WordMazeQuestionData> QuestionDatas { get; set; }
    }
}
