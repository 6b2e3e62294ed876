/*
 * Collects a dataset of questions, each giving a word, its target word and three distractors.
 * IsGivenWordSpanish records the given word's language as a flag.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class CognadosPracticaDatasetData
	{
		public int DatasetNum { get; set; }
		/// <summary>
		/// Questions has no initializer and is null until it is set.
		/// </summary>
		public List<CognadosPracticaQuestionData> Questions { get; set; }
	}
	
	public class CognadosPracticaQuestionData
	{
		public string SkillName { get; set; }
		public bool IsGivenWordSpanish { get; set; }
		public string GivenWord { get; set; }
		public string TargetWord { get; set; }
		public string Distractor1 { get; set; }
		public string Distractor2 { get; set; }
		public string Distractor3 { get; set; }	
	}
}
