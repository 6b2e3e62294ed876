/*
 * Describes a dataset of practice words, each with a skill name, the target word, a syllable count
 * and four slots named One to Four.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class CombinacionDeSilabasPracticaDatasetData
	{
		public int DatasetNum { get; set; }
		public List<CombinacionDeSilabasPracticaWordData> Words { get; set; }
	}
	
	public class CombinacionDeSilabasPracticaWordData
	{
        public string SkillName { get; set; }
		public string TargetWord { get; set; }
		/// <summary>
		/// NumOfSyllables is not checked against which of the slots One to Four hold values.
		/// </summary>
		public int NumOfSyllables { get; set; }
		public string One { get; set; }
		public string Two { get; set; }
		public string Three { get; set; }
		public string Four { get; set; }
        }
}
