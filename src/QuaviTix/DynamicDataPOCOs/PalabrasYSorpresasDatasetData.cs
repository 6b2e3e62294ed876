/*
 * Pairs one sentence and its audio with a list of words. Each word carries an article, several
 * icon and mask names, audio for the word and the article, and crayon and coloring data.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class PalabrasYSorpresasDatasetData
	{
		public int DatasetNum { get; set; }
		public string Sentence { get; set; }
		public string SentenceAudio { get; set; }
		/// <summary>
		/// Words has no initializer, so it is null until it is set.
		/// </summary>
		public List<PalabrasYSorpresasWordData> Words { get; set; }
	}

	public class PalabrasYSorpresasWordData
	{
		public string Word { get; set; }
		public string Article { get; set; }
		public string JackBoxIcon { get; set; }
		public string ColoringIcon { get; set; }
		public string Mask { get; set; }
		public string WordAudio { get; set; }
		public string ArticleAudio { get; set; }
		public string Crayon { get; set; }
		public string ColoredIcon { get; set; }
		public string CrayonAudio { get; set; }
		public string ColorInstruct { get; set; }
	}
}
