/*
 * Plain data holders: DeloreanDatasetData wraps a list of DeloreanTabletData, each with string ID,
 * position and helper values plus the IDs it connects to.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class DeloreanDatasetData
	{
		public List<DeloreanTabletData> TheDeloreanTabletDatas { get; set; }

		public DeloreanDatasetData() { }
	}

	public class DeloreanTabletData
	{
		public string Dataset { get; set; }
		public string ID { get; set; }
		public string Position { get; set; }
		public string IsHelper { get; set; }
		public List<string> ConnectedIDs { get; set; }

		public DeloreanTabletData() { }
	}
}
