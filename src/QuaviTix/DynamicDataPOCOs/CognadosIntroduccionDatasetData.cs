/*
 * Collects a dataset of cognate pairs, each with Spanish and English text, audio for both words,
 * an icon file name and a skill name.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class CognadosIntroduccionDatasetData
	{
		public int DatasetNum { get; set; }
		public List<CognadosIntroduccionCognateData> Cognates { get; set; }

		/// <summary>
		/// Cognates begins empty rather than null, so entries can be appended straight after
		/// construction.
		/// </summary>
		public CognadosIntroduccionDatasetData()
		{
			Cognates = new List<CognadosIntroduccionCognateData>();
		}
	}

	public class CognadosIntroduccionCognateData
	{
		public string SpanishCognate { get; set; }
		public string EnglishCognate { get; set; }
		public string SpanishCognateAudio { get; set; }
		public string EnglishCognateAudio { get; set; }
		public string CognateIconFilename { get; set; }
        public string SkillName { get; set; }
    }
}
