using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A PresentingVowels dataset: its number and its questions, in file order.
    /// </summary>
    public class PresentingVowelsData
    {
        public PresentingVowelsData()
        {
            QuestionDatas = new List<PresentingVowelsQuestionData>();
        }

        public string Dataset { get; set; }
        public List<PresentingVowelsQuestionData> QuestionDatas { get; private set; }
    }
}
