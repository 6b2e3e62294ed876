/*
 * Gathers a dataset of syllable-removal items. Each gives the target syllable and its location,
 * the initial word split into up to three syllables, the shortened word, English for both words,
 * and two distractors.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class QuitandoSilabasPracticaDatasetData
	{
		public int DatasetNum { get; set; }
		public List<QuitandoSilabasPracticaData > Data { get; set; }

		/// <summary>
		/// Data is created empty, so it is not null right after construction.
		/// </summary>
		public QuitandoSilabasPracticaDatasetData()
		{
			Data = new List<QuitandoSilabasPracticaData>();
		}
	}

	public class QuitandoSilabasPracticaData
	{
        public string SkillName { get; set; }

		public string TargetSyllable { get; set; }

		/// <summary>
		/// SyllableLocation is free text, and no fixed set of values is enforced here.
		/// </summary>
		public string SyllableLocation { get; set; }

		public string InitialWord { get; set; }

		public string InitialWordEng { get; set; }

		public string FirstSyllable { get; set; }

		public string SecondSyllable { get; set; }

		public string ThirdSyllable { get; set; }
		
		public string ShortenedWord { get; set; }
		
		public string ShortenedWordEng { get; set; }

		public string FirstDistractor { get; set; }

		public string SecondDistractor { get; set; }
	}
}
