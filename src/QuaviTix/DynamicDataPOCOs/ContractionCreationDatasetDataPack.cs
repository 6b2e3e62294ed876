/*
 * Plain data holders: ContractionCreationDatasetData groups ContractPack entries, each pairing two
 * base words with a dataset, a skill and a list of contraction strings.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class ContractionCreationDatasetData
	{
		public List<ContractPack> TheContractions;
	}

	public class ContractPack
	{
		public string Baseword1 { get; set; }
		public string Baseword2 { get; set; }
		public string Dataset { get; set; }
		public string Skill { get; set; }
		public List<string> Contraction { get; set; }

		public ContractPack() { }
	}
}
