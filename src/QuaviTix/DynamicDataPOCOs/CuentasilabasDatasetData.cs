/*
 * Stores a dataset of words, each with a graphic, a difficulty level, a light-button count and up
 * to five syllables kept as numbered pairs of text and audio.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class CuentasilabasDatasetData
	{
		public int DatasetNum { get; set; }
		public List<CuentasilabasWordData> Words { get; set; }
	}

	public class CuentasilabasWordData
	{
		public string Word { get; set; }
		public string WordGraphic { get; set; }
		public int DifficultyLevel { get; set; }
        /// <summary>
        /// DifficultyLevel and NumLightButtons are plain ints, and there is no range check on them
        /// here.
        /// </summary>
        public int NumLightButtons { get; set; }
        /// <summary>
        /// Syllables sit in fixed numbered slots 1 to 5 rather than in a list, so a sixth syllable
        /// would need new properties.
        /// </summary>
        public string SyllableText1 { get; set; }
        public string SyllableAudio1 { get; set; }
        public string SyllableText2 { get; set; }
        public string SyllableAudio2 { get; set; }
        public string SyllableText3 { get; set; }
        public string SyllableAudio3 { get; set; }
        public string SyllableText4 { get; set; }
        public string SyllableAudio4 { get; set; }
        public string SyllableText5 { get; set; }
        public string SyllableAudio5 { get; set; }
    }
}
