/*
 * Pairs integer column constants with header strings and holds a dataset of page entries whose
 * string properties carry those same header names.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class SemillasCulturalesDatasetData
	{
		/// <summary>
		/// The seven *_COL values 10 to 16 run in the same order as the seven *_DESC strings, and
		/// each DESC string equals a SemillasCulturalesPageData property name; for example,
		/// IMG_AUDIO_COL 16 goes with "ImageAudio".
		/// </summary>
		public const int NUM_COLUMNS = 22;
		public const int DATASET_COL = 0;
		public const int PAGE_NUM_COL = 10;
		public const int IMG_NUM_COL = 11;
		public const int IMG_NAME_COL = 12;
		public const int IMG_LOC_COL = 13;
		public const int IMG_TEXT_ESP_COL = 14;
		public const int IMG_TEXT_ENG_COL = 15;
		public const int IMG_AUDIO_COL = 16;

		public const string PAGE_NUM_DESC = "PageNum";
		public const string IMG_NUM_DESC = "ImageNum";
		public const string IMG_NAME_DESC = "ImageName";
		public const string IMG_LOC_DESC = "ImageLocation";
		public const string IMG_TEXT_ESP_DESC = "ImageText";
		public const string IMG_TEXT_ENG_DESC = "ImageTextEnglish";
		public const string IMG_AUDIO_DESC = "ImageAudio";

		public int DatasetNum { get; set; }
		public List<SemillasCulturalesPageData> PageData { get; set; }
		
	}
	
	public class SemillasCulturalesPageData
	{
		/// <summary>
		/// PageNum and ImageNum are strings, so they compare as text, and "10" sorts before "2"
		/// unless they are parsed first.
		/// </summary>
		public string PageNum { get; set; }
		public string ImageNum { get; set; }
		public string ImageText { get; set; }
		public string ImageTextEnglish { get; set; }
		public string ImageName { get; set; }
		public string ImageLocation { get; set; }
		public string ImageAudio { get; set; }
	}
}
