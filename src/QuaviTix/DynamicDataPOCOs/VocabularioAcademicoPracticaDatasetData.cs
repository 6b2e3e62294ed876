using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	/// <summary>
	/// One dataset of the academic vocabulary practice: its words, one a question.
	/// </summary>
	public class VocabularioAcademicoPracticaDatasetData
	{
		public int DatasetNum { get; set; }
		public List<VocabularioAcademicoPracticaData> Data { get; set; }

		/// <summary>
		/// Data starts as an empty list rather than null.
		/// </summary>
		public VocabularioAcademicoPracticaDatasetData()
		{
			this.Data = new List<VocabularioAcademicoPracticaData>();
		}
	}
}
