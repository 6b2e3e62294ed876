/*
 * Gathers a dataset of advanced practice items, each with a skill name, four button strings and
 * eight target strings in fixed numbered properties.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class SilabasPracticaAvanzadaDatasetData
	{
		public int DatasetNum { get; set; } 
		public List <SilabasPracticaAvanzadaData> Data { get; set; }
		
		/// <summary>
		/// Data is created empty, so it is non-null right after construction.
		/// </summary>
		public SilabasPracticaAvanzadaDatasetData()
		{
			Data = new List <SilabasPracticaAvanzadaData>();
		}
	}

	public class SilabasPracticaAvanzadaData
	{
        public string  SkillName { get; set; }
		public string  Button1 { get; set; }
		public string  Button2 { get; set; }
		public string  Button3 { get; set; }
		public string  Button4 { get; set; }
		/// <summary>
		/// There are eight numbered target slots and four button slots, and nothing here links a
		/// target to a button.
		/// </summary>
		public string  Target1 { get; set; }
		public string  Target2 { get; set; }
		public string  Target3 { get; set; }
		public string  Target4 { get; set; }
		public string  Target5 { get; set; }
		public string  Target6 { get; set; }
		public string  Target7 { get; set; }
		public string  Target8 { get; set; }
	}
}
