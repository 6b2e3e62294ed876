/*
 * Plain data holders: FigurativeFindsDatasetData wraps a list of FigurativePassage entries, each
 * with passage text, descriptive strings, two comparison words, a line count kept as a string, and
 * lists of choices, meanings and lines.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class FigurativeFindsDatasetData
	{
		public List<FigurativePassage> ThePassages { get; set; }

		/// <summary>
		/// Sets nothing, so ThePassages stays null until assigned.
		/// </summary>
		public FigurativeFindsDatasetData() { }
	}

	public class FigurativePassage
	{
		public string Dataset { get; set; }
		public string Skill { get; set; }
		public string Title { get; set; }
		public string Author { get; set; }
		public string PassageType { get; set; }
		public string FigurativeType { get; set; }
		public string Passage { get; set; }
		public string ComparisonWord1 { get; set; }
		public string ComparisonWord2 { get; set; }
		public string NumOfLines { get; set; }
		public List<string> Choices { get; set; }
		public List<string> Meanings { get; set; }
		public List<string> TheLines { get; set; }

		public FigurativePassage() { }
	}
}
