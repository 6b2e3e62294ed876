/*
 * Holds one dataset of words, each broken into sounds that each carry a skill name. The _DESC and
 * _COL constants name and index five columns. The constructor fixes the data set number and starts
 * an empty word list, callers add LetsBounceWord and LetsBounceSound objects, and IsComplete
 * checks the whole tree from dataset down to each sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace QuaviTix.DynamicDataPOCOs
{
    public class LetsBounceDataCollection
    {
        public const string DATA_SET_DESC = "Data Set";
        public const string DATA_SET_NAME_DESC = "Data Set Name";
        public const string WORD_DESC = "Word";
        public const string SOUND_DESC = "Sound";
        public const string SKILL_NAME_DESC = "Skill Name";


        public const int DATA_SET_COL = 0;
        public const int DATA_SET_NAME_COL = 1;
        public const int WORD_COL = 2;
        public const int SOUND_COL = 3;
        public const int SKILL_NAME_COL = 4;
        public const int COLUMN_COUNT = 5;

        public int DataSet { get; private set; }

        public string DataSetName { get; set; }

        public List<LetsBounceWord> Words;

        public LetsBounceDataCollection(int dataSet)
        {
            DataSet = dataSet;
            DataSetName = "";
            Words = new List<LetsBounceWord>();
        }


        /// <summary>
        /// True only with a nonzero data set, a non-empty name, at least one word, and every word
        /// complete; Any is needed because All alone returns true for an empty list.
        /// </summary>
        public bool IsComplete()
        {
            return ((DataSet != 0) &&
                    !String.IsNullOrEmpty(DataSetName) &&
                    Words.Any() &&
                    Words.All(x => x.IsComplete()));
        }

        public class LetsBounceWord
        {
            public string Word { get; private set; }

            public List<LetsBounceSound> Sounds { get; private set; }

            public LetsBounceWord(string word)
            {
                Word = word;
                Sounds = new List<LetsBounceSound>();
            }
            /// <summary>
            /// Same rule one level down: the word must be non-empty and have at least one sound,
            /// and each sound must have both Sound and SkillName set.
            /// </summary>
            public bool IsComplete()
            {
                return ((!String.IsNullOrEmpty(Word)) &&
                        Sounds.Any() &&
                        Sounds.All(x => x.IsComplete()));

            }
            public class LetsBounceSound
            {
                public string Sound { get; set; }

                public string SkillName { get; set; }

                public LetsBounceSound()
                {
                    // Empty strings so an untouched sound fails IsComplete.
                    Sound = "";
                    SkillName = "";
                }

                public bool IsComplete()
                {
                    return ((!String.IsNullOrEmpty(Sound)) &&
                            !String.IsNullOrEmpty(SkillName)
                        );

                }
            }
        }
    }
}
