/*
 * Keeps a dataset's sight words and sticker background together with a list of decodable-book
 * entries, each tying a picture and a cloze sentence to a target word and an audio name.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class AnotandoPalabrasFrecuentesDatasetData
	{
		public int DatasetNum { get; set; }
		public List<string> SightWord { get; set; }
		public string StickerBackground { get; set; }
		/// <summary>
		/// There is no constructor, so SightWord and DecodableBookData stay null until they are
		/// assigned.
		/// </summary>
		public List<AnotandoPalabrasFrecuentesDecodableBookData> DecodableBookData { get; set; }

	}

	public class AnotandoPalabrasFrecuentesDecodableBookData
	{
		public string Picture { get; set; }
		public string ClozeSentence { get; set; }
		public string TargetWord { get; set; }
		public string Audio { get; set; }
	}
}
