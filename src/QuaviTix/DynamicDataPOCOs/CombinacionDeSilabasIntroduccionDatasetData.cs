/*
 * Describes a dataset of words, each with a graphic, a syllable count and up to four syllables,
 * and each syllable paired with an elongated-audio file name.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class CombinacionDeSilabasIntroduccionDatasetData
	{
		public int DatasetNum { get; set; }
		public List<CombinacionDeSilabasIntroduccionWordData> Words { get; set; }
	}
	
	public class CombinacionDeSilabasIntroduccionWordData
	{
        public string Word { get; set; }
		public string Graphic { get; set; }
		/// <summary>
		/// Nothing here ties NumSyllables to how many of the four syllable slots are filled, so
		/// whoever fills them has to keep the two in step.
		/// </summary>
		public int NumSyllables { get; set; }
		public string FirstSyllable { get; set; }
		public string SecondSyllable { get; set; }
		public string ThirdSyllable { get; set; }
		public string FourthSyllable { get; set; }
		public string FirstSyllableAudioElong { get; set; }
		public string SecondSyllableAudioElong { get; set; }
		public string ThirdSyllableAudioElong { get; set; }
		public string FourthSyllableAudioElong { get; set; }
	}
}
