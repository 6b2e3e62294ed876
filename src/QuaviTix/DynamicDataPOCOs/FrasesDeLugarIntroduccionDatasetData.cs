/*
 * Places the prepositions of a dataset: each entry puts a preposition and its phrase at integer X
 * and Y coordinates.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class FrasesDeLugarIntroduccionDatasetData
	{
		public int DatasetNum { get; set; }
		/// <summary>
		/// This list has no initializer and is null until assigned.
		/// </summary>
		public List<FrasesDeLugarIntroduccionPreposition> CrayonPointsList { get; set; }
	}

	public class FrasesDeLugarIntroduccionPreposition
	{
		public int X { get; set; }
		public int Y { get; set; }
		public string Preposition { get; set; }
		public string PrepositionalPhrase{ get; set; }
	}
}
