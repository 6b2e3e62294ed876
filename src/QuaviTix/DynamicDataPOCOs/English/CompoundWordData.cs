/*
 * Plain data for one compound-word dataset: CompoundWorldData owns a list of
 * CompoundWorldQuestionData, each giving a target sentence and word, two base words, three skill
 * names, the question form, the correct answer and distractors.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    public class CompoundWorldData
    {
        public int Dataset { get; set; }

        /// <summary>
        /// The setter is private and the constructor creates the list, so outside code adds
        /// questions to it rather than replacing it.
        /// </summary>
        public List<CompoundWorldQuestionData> QuestionDatas { get; private set; }

        public CompoundWorldData()
        {
            QuestionDatas = new List<CompoundWorldQuestionData>();
        }
    }

    public class CompoundWorldQuestionData
    {
        public string SkillName1 { get; set; }
        public string SkillName2 { get; set; }
        public string SkillName3 { get; set; }
        public string TargetSentence { get; set; }
        public string TargetWord { get; set; }
        public string TargetBaseWord1 { get; set; }
        public string TargetBaseWord2 { get; set; }
        public string QuestionForm { get; set; }
        public string CorrectAnswer { get; set; }
        public List<string> Distractors { get; set; }
        public string TargetWordIs { get; set; }

        public CompoundWorldQuestionData()
        {
            // Distractors starts empty but, unlike QuestionDatas, has a public setter and can be
            // replaced.
            Distractors = new List<string>();
        }
    }
}
