using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A ReadingAce dataset: the passage (MainText) with its name, lesson and grade level, and its
    /// questions in groups; Questions[0] is group 1, and each group is asked on one screen.
    /// </summary>
    public class ReadingAceDataCollection
    {
        public ReadingAceDataCollection(int dataset, string dataSetName, string sequenceLesson, string mainText, int gradeLevel)
        {
            Dataset = dataset;
            DataSetName = dataSetName;
            SequenceLesson = sequenceLesson;
            MainText = mainText;
            GradeLevel = gradeLevel;
            Questions = new List<List<ReadingAceQuestionData>>();
        }

        public int Dataset { get; private set; }
        public string DataSetName { get; set; }
        public string SequenceLesson { get; set; }
        public string MainText { get; set; }
        public int GradeLevel { get; set; }
        public List<List<ReadingAceQuestionData>> Questions { get; private set; }

        /// <summary>
        /// One question: its type (a ReadingAceQuestionType name), the skill it scores, its text
        /// and its answer text in the type's own markup; TypeHint reads the question aloud, and
        /// CountScaffold tells the learner when the number of answers chosen is wrong.
        /// </summary>
        public class ReadingAceQuestionData
        {
            public ReadingAceQuestionData(int groupNumber, string questionType, string skillName, string questionText, string answerText, bool showTypeHint, bool useCountScaffolding)
            {
                GroupNumber = groupNumber;
                QuestionType = questionType;
                SkillName = skillName;
                QuestionText = questionText;
                AnswerText = answerText;
                ShowTypeHint = showTypeHint;
                UseCountScaffolding = useCountScaffolding;
            }

            public int GroupNumber { get; private set; }
            public string QuestionType { get; private set; }
            public string SkillName { get; private set; }
            public string QuestionText { get; private set; }
            public string AnswerText { get; private set; }
            public bool ShowTypeHint { get; private set; }
            public bool UseCountScaffolding { get; private set; }
        }
    }
}
