/*
 * Bundles a dataset number with a list of letters, each with a graphic and an audio name; Letters
 * starts null.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class LetrasYColoresDatasetData
	{
		public int DatasetNum { get; set; }
		public List<LetrasYColoresLetterData> Letters { get; set; }

	}

	public class LetrasYColoresLetterData
	{
		public string Letter { get; set; }
		public string Graphic { get; set; }
		public string Audio { get; set; }
	}
}
