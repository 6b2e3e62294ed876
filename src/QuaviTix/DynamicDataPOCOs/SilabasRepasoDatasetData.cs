/*
 * Gathers a dataset of review targets, each with a skill name, a syllable location, a target
 * syllable, a target word and three distractors.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class SilabasRepasoDatasetData
	{
		public int DatasetNum { get; set; }
		public List<SilabasRepasoTargetData> TargetData { get; set; }

		/// <summary>
		/// TargetData starts as an empty list, so it is not null right after construction.
		/// </summary>
		public SilabasRepasoDatasetData ()
		{
			TargetData = new List<SilabasRepasoTargetData>();
		}
	}

	public class SilabasRepasoTargetData
	{
		public string SkillName { get; set; }
		public string SyllableLocation { get; set; }
		public string TargetSyllable { get; set; }
		public string TargetWord { get; set; }
		public string DistractorOne { get; set; }
		public string DistractorTwo { get; set; }
		public string DistractorThree { get; set; }
	}
}
