using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Listening With A Purpose dataset: its name, skill and grade, and its questions in the
    /// order the activity asks them.
    /// </summary>
    public class ListeningWithAPurposeDataCollection
    {
        public int DataSet { get; private set; }

        public string DataSetName { get; set; }

        public string SkillName { get; set; }

        public string GradeLevel { get; set; }

        public List<ListeningWithAPurposeData> Questions;

        public ListeningWithAPurposeDataCollection(int dataSet)
        {
            DataSet = dataSet;
            DataSetName = "";
            SkillName = "";
            GradeLevel = "";
            Questions = new List<ListeningWithAPurposeData>();
        }

        public class ListeningWithAPurposeData
        {
            public string Question { get; set; }

            public string QuestionAudio { get; set; }

            public string Answer { get; set; }

            public string AnswerAudio { get; set; }

            public string Distractor1 { get; set; }

            public string Distractor1Audio { get; set; }

            public string Distractor2 { get; set; }

            public string Distractor2Audio { get; set; }

            public string Distractor3 { get; set; }

            public string Distractor3Audio { get; set; }

            /// <summary>
            /// The word of the question that asks (who, what, where, ...).
            /// </summary>
            public string QuestionWord { get; set; }

            /// <summary>
            /// The question's important words, '|'-separated.
            /// </summary>
            public string ImportantWords { get; set; }

            public string[] ImportantWordsArray
            {
                get { return String.IsNullOrEmpty(ImportantWords) ? new string[0] : ImportantWords.Split('|').Select(w => w.Trim()).ToArray(); }
            }

            /// <summary>
            /// The answer first, then the three distractors; index 0 is the correct one.
            /// </summary>
            public string[] GetAnswersAsArray()
            {
                return new[] { Answer, Distractor1, Distractor2, Distractor3 };
            }

            /// <summary>
            /// A question needs its text, its answer and three distractors.
            /// </summary>
            public bool IsComplete()
            {
                return !String.IsNullOrEmpty(Question) &&
                       GetAnswersAsArray().All(a => !String.IsNullOrEmpty(a));
            }
        }
    }
}
