/*
 * Holds one numbered dataset as a list of string key and value pairs; the constructor leaves Data
 * null.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class FigurativelySpeakingDataset
	{
		public int DatasetNumber { get; set; }
		public List<FigurativelySpeakingDatum> Data { get; set; }

		public FigurativelySpeakingDataset()
		{ }
	}

	public class FigurativelySpeakingDatum
	{
		public string Key { get; set; }
		public string Value { get; set; }

		public FigurativelySpeakingDatum()
		{ }
	}
}
