/*
 * Plain data for a literal-question dataset: each question carries text and a prompt, answer
 * choices with the correct letter, sentences for the book pages and the target page, a hint line
 * and its target, feedback and a target sentence.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    public class IntroToLiteralQuestionsData
    {
        public int Dataset { get; set; }

        public List<IntroToLiteralQuestionsQuestionData> QuestionDatas { get; private set; }

        public IntroToLiteralQuestionsData()
        {
            QuestionDatas = new List<IntroToLiteralQuestionsQuestionData>();
        }
    }

    public class IntroToLiteralQuestionsQuestionData
    {
        public string QuestionText { get; set; }

        public string CorrectAnswerLetter { get; set; }

        public List<string> Answers { get; set; }

        public List<string> BookPagesSentences { get; set; }

        public List<string> TargetPageSentences { get; set; }

        public string HintLine { get; set; }

        public string HintLineTarget { get; set; }

        public string QuestionPrompt { get; set; }

        public string CorrectFeedback { get; set; }

        public string TargetSentence { get; set; }

        /// <summary>
        /// Only the three lists are created here; every string property stays null until set.
        /// </summary>
        public IntroToLiteralQuestionsQuestionData()
        {
            Answers = new List<string>();
            BookPagesSentences = new List<string>();
            TargetPageSentences = new List<string>();
        }

    }

}
