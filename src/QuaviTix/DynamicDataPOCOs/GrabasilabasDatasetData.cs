/*
 * Bundles one target letter with a list of words to record and a list of words, each given whole,
 * without the target, and with its correct second letter.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class GrabasilabasDatasetData
	{
		public int DatasetNum { get; set; }
		public string TargetLetter { get; set; }
		public List<GrabasilabasWordsToRecordData> WordsToRecord { get; set; }
		public List<GrabasilabasWordData> Words { get; set; }
	}

	public class GrabasilabasWordData
	{
		public string Word { get; set; }
		public string WordWithoutTarget { get; set; }
		public string CorrectSecondLetter { get; set; }
	}

	public class GrabasilabasWordsToRecordData
	{
		/// <summary>
		/// Wrapping a single word in its own class makes WordsToRecord entries objects rather than
		/// bare strings.
		/// </summary>
		public string Word { get; set; }
	}
}
