using System;
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Lexile test dataset: its name, the skill its score is reported under, and its
    /// questions in data order (the first is the practice question).
    /// </summary>
    public class LexileTestsDataCollection
    {
        public int DataSet { get; private set; }

        public string DataSetName { get; set; }

        public string SkillName { get; set; }

        /// <summary>
        /// This is a public field, not a property, so callers may replace the list as well as fill
        /// it.
        /// </summary>
        public List<LexileTestsData> Questions;

        public LexileTestsDataCollection(int dataSet)
        {
            DataSet = dataSet;
            DataSetName = "";
            SkillName = "";
            Questions = new List<LexileTestsData>();
        }

        /// <summary>
        /// One multiple-choice question: an optional passage, the stem, the key and three
        /// distractors.
        /// </summary>
        public class LexileTestsData
        {
            public int QuestionNumber { get; set; }

            /// <summary>
            /// Empty when the question has no passage.
            /// </summary>
            public string PassageText { get; set; }

            public string Stem { get; set; }

            public string Key { get; set; }

            public string Distractor1 { get; set; }

            public string Distractor2 { get; set; }

            public string Distractor3 { get; set; }

            public string AudioFilename { get; set; }

            public LexileTestsData()
            {
                PassageText = "";
            }

            /// <summary>
            /// The stem, the key and the three distractors must all be filled in.
            /// </summary>
            public bool IsComplete()
            {
                return !String.IsNullOrEmpty(Stem) &&
                       !String.IsNullOrEmpty(Key) &&
                       !String.IsNullOrEmpty(Distractor1) &&
                       !String.IsNullOrEmpty(Distractor2) &&
                       !String.IsNullOrEmpty(Distractor3);
            }

            /// <summary>
            /// The answers with the key first, then the distractors in order.
            /// </summary>
            public string[] GetAnswersAsArray()
            {
                return new[] { Key, Distractor1, Distractor2, Distractor3 };
            }
        }
    }
}
