using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A VowelDrop dataset: its number and its target vowels, in data order. Datasets 1 to 4 are
    /// short vowels with two picture words each; later ones are long vowel patterns with three or
    /// four written words.
    /// </summary>
    public class VowelDropData
    {
        public VowelDropData()
        {
            TargetVowels = new List<TargetVowel>();
        }

        /// <summary>
        /// The kinds of a question item, numbered as QuestionItemType numbers them: the vowel is
        /// the question, the words are its answers, the pattern is scaffolding, then the skill.
        /// </summary>
        public enum PROPERTY_TYPE
        {
            TARGET_VOWEL = 0,
            WORD = 1,
            PATTERN = 4,
            SKILL = 6
        }

        public int Dataset { get; set; }
        public List<TargetVowel> TargetVowels { get; set; }

        /// <summary>
        /// One target vowel: its number, the vowel, up to four words with it, its spelling
        /// pattern and the skill it scores.
        /// </summary>
        public class TargetVowel
        {
            public int VowelNumber { get; set; }
            public string Vowel { get; set; }
            public string Word1 { get; set; }
            public string Word2 { get; set; }
            public string Word3 { get; set; }
            public string Word4 { get; set; }
            public string Pattern { get; set; }
            public string SkillName { get; set; }
        }
    }
}
