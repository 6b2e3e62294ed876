/*
 * Holds one book's data as settable properties: page XML strings, page markers, word lists, flags,
 * a lesson number and three Point positions.
 */
namespace QuaviTix.DynamicDataPOCOs
{
	using System.Collections.Generic;

	public class DecodableBooksDatasetData
	{
		public string BookName { get; set; }
		public List<string> PageXmlData { get; set; }
		public int MidStartPage { get; set; }
		public int EndStartPage { get; set; }
		public List<string> StretchWords { get; set; }
		public List<string> SightWords { get; set; }
		public bool HasIllustrator { get; set; }
		public int LessonNumber { get; set; }
		public bool HasCountryOfOrigin { get; set; }
		public Point AuthorLoc { get; set; }
		public Point IllustratorLoc { get; set; }
		public Point TitleLoc { get; set; }

		/// <summary>
		/// Sets nothing, so every list property stays null until assigned.
		/// </summary>
		public DecodableBooksDatasetData() { }
	}
}
