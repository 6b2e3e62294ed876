using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A PresentingVowels question: the vowel described (e.g. "short a"), the name of its sound
    /// and up to three words that have it.
    /// </summary>
    public class PresentingVowelsQuestionData
    {
        public PresentingVowelsQuestionData()
        {
            TargetWords = new List<string>();
        }

        public string TargetLetterDescription { get; set; }
        public List<string> TargetWords { get; private set; }
        public string TargetSound { get; set; }
    }
}
