/*
 * Plain data for an inferential-question dataset: IntroToInferentialQuestionsData owns a list of
 * questions, each with text, a target word, answer choices and the correct letter, two highlight
 * strings, and a dictionary of IntroToInferentialQuestionsPageInfo keyed by string.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    public class IntroToInferentialQuestionsData
    {
        public int Dataset { get; set; }

        /// <summary>
        /// Readable only from outside; the constructor creates the list so questions are added to
        /// it.
        /// </summary>
        public List<IntroToInferentialQuestionsQuestionData> QuestionDatas { get; private set; }

        public IntroToInferentialQuestionsData()
        {
            QuestionDatas = new List<IntroToInferentialQuestionsQuestionData>();
        }
    }

    public class IntroToInferentialQuestionsQuestionData
    {
        public string QuestionText { get; set; }

        public string QuestionTargetWord { get; set; }

        /// <summary>
        /// Stored as a letter string apart from Answers; nothing here ties the two together.
        /// </summary>
        public string CorrectAnswerLetter { get; set; }

        public List<string> Answers { get; set; }

        public Dictionary<string, IntroToInferentialQuestionsPageInfo> Pages { get; set; }

        public string TextToHighlight1 { get; set; }

        public string TextToHighlight2 { get; set; }


        public IntroToInferentialQuestionsQuestionData()
        {
            Answers = new List<string>();
            Pages = new Dictionary<string, IntroToInferentialQuestionsPageInfo>();
        }

    }

    public class IntroToInferentialQuestionsPageInfo
    {
        public string Text { get; set;  }
        public int PageNumber { get; set; }
        public bool ShowText { get; set; }
        public bool ReadPage { get; set; }

        /// <summary>
        /// Every parameter is optional, so a bare constructor call gives null text, page 0, text
        /// shown and page not read.
        /// </summary>
        public IntroToInferentialQuestionsPageInfo(string text = null, int pageNumber = 0, bool showText = true, bool readPage = false)
        {
            Text = text;
            PageNumber = pageNumber;
            ShowText = showText;
            ReadPage = readPage;
        }

    }

}
