/*
 * Groups one dataset of verb entries, each pairing a skill name, a target verb and a pronoun with
 * a stem and an ending.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class AConjugarIntroduccionDatasetData
	{
		public int DatasetNum { get; set; } 
		public List <AConjugarIntroduccionData > Data { get; set; }
		
		/// <summary>
		/// Data starts as an empty list rather than null, so entries can be added right after
		/// construction.
		/// </summary>
		public AConjugarIntroduccionDatasetData()
		{
			this.Data = new List <AConjugarIntroduccionData>();
		}
	}
	
	public class AConjugarIntroduccionData
	{
		public string SkillName { get; set; }
		public string TargetVerb { get; set; }
		public string Pronoun { get; set; }
		public string Stem { get; set; }
		public string Ending { get; set; }
	}
}
