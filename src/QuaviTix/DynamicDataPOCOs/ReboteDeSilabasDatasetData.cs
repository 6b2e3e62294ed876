/*
 * Bundles a target letter with a list of words, each paired with a vowel and a syllable; Words
 * starts null.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class ReboteDeSilabasDatasetData
	{
		public int DatasetNum { get; set; }
		public string TargetLetter { get; set; }
		public List<ReboteDeSilabasWordData> Words { get; set; }

	}

	public class ReboteDeSilabasWordData
	{
		public string TargetWord { get; set; }
		public string Vowel { get; set; }
		public string Syllable { get; set; }
	}
}
