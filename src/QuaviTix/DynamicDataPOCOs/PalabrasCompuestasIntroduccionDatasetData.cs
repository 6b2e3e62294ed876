/*
 * Lists a dataset of compound words. Each word is split into a first and a second part and has
 * separate skill names for its parts and for its meaning.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class PalabrasCompuestasIntroduccionDatasetData
	{
		public int DatasetNum { get; set; } 
		/// <summary>
		/// WordData is null until it is assigned.
		/// </summary>
		public List<PalabrasCompuestasIntroduccionWordData> WordData { get; set; }
	}
	
	public class PalabrasCompuestasIntroduccionWordData
	{
		public string SkillNameParts { get; set; }
		public string SkillNameMeaning { get; set; }
		public string TargetWord { get; set; }
		public string FirstWordPart { get; set; }
		public string SecondWordPart { get; set; }
	}
}
