/*
 * Describes one dataset's book type and skill name, whether multiple choice follows, and a list of
 * pages that each pair an audio name with a Position.
 */
using System.Collections.Generic;


namespace QuaviTix.DynamicDataPOCOs
{
	public class OrdenandoLaLecturaDatasetData
	{

		public int DatasetNum { get; set; }
		public string BookType { get; set; }
		public bool FollowedByMultipleChoice { get; set; }
		public string SkillName { get; set; }
		public List<OrdenandoLaLecturaPageData> Pages { get; set; }
	}

	public class OrdenandoLaLecturaPageData
	{
		public string Audio { get; set; }
		/// <summary>
		/// Position is stored on each page, so the order of the list and the order given by
		/// Position can differ.
		/// </summary>
		public int Position { get; set; }
	}	

}
