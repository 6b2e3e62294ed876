/*
 * Bundles a dataset number with a list of words, each with a graphic and an audio name; Words
 * starts null.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class JuegoDePalabrasDatasetData
	{
		public int DatasetNum { get; set; }
		public List<JuegoDePalabrasWordData> Words { get; set; }

	}

	public class JuegoDePalabrasWordData
	{
		public string Word { get; set; }
		public string Graphic { get; set; }
		public string Audio { get; set; }

	}
}
