/*
 * Plain data for one fables-and-folktales dataset: numbered pages of text, each with a ShowMoveOn
 * flag, plus one question with a correct answer and three distractors.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    public class IntroToFablesAndFolktalesData
    {
        public int Dataset { get; set; }

        public List<IntroToFablesAndFolktalesPageData> Pages { get; set; }

        public IntroToFablesAndFolktalesQuestionData Question { get; set; }

        /// <summary>
        /// Creates an empty page list and a blank question so neither starts null; the question's
        /// strings stay null until set.
        /// </summary>
        public IntroToFablesAndFolktalesData()
        {
            this.Pages = new List<IntroToFablesAndFolktalesPageData>();
            this.Question = new IntroToFablesAndFolktalesQuestionData();
        }
    }

    public class IntroToFablesAndFolktalesQuestionData
    {
        public string Question { get; set; }

        public string CorrectAnswer { get; set; }

        public string Distractor1 { get; set; }

        public string Distractor2 { get; set; }

        public string Distractor3 { get; set; }

    }

    public class IntroToFablesAndFolktalesPageData
    {
        public int PageNumber { get; set; }

        public string Text { get; set; }

        public bool ShowMoveOn { get; set; }
    }
}
