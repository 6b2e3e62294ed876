/*
 * Stores a dataset of books, each with a book type, two sentences, an animation file, an audio
 * file and a skill name.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class FiccionYNoFiccionPracticaDatsetData
	{
		public int DatasetNum { get; set; }
		public List<FiccionYNoFiccionPracticaBookData> Books { get; set; }

		/// <summary>
		/// Books starts as an empty list, so it is not null right after construction.
		/// </summary>
		public FiccionYNoFiccionPracticaDatsetData()
		{
			Books = new List<FiccionYNoFiccionPracticaBookData>();
		}
	}

	public class FiccionYNoFiccionPracticaBookData
	{
		public string BookType { get; set; }
		public string SentenceOne { get; set; }
		public string SentenceTwo { get; set; }
		public string AnimationFile { get; set; }
        public string AudioFile { get; set; }
		public string SkillName { get; set; }
    }
}
