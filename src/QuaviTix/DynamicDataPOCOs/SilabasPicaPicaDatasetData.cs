using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One SilabasPicaPica dataset: part 1's picture for each of the five vowels, part 2's
    /// consonant and its items in order.
    /// </summary>
    public class SilabasPicaPicaDatasetData
    {
        public int DatasetNum { get; set; }
        public string Part2Consonant { get; set; }
        public SilabasPicaPicaVowelData A { get; set; }
        public SilabasPicaPicaVowelData E { get; set; }
        public SilabasPicaPicaVowelData I { get; set; }
        public SilabasPicaPicaVowelData O { get; set; }
        public SilabasPicaPicaVowelData U { get; set; }
        public List<SilabasPicaPicaPart2Data> Part2 { get; set; }
    }
}
