using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	/// <summary>
	/// One dataset of the sorting practice: the words to sort into the two hoops.
	/// </summary>
	public class AClasificarPracticaDatasetData
	{
		public int DatasetNum { get; set; }
		public List<AClasificarPracticaWordData> WordData { get; set; }
	}
}
