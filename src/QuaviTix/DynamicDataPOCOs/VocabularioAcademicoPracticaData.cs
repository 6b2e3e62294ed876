namespace QuaviTix.DynamicDataPOCOs
{
	/// <summary>
	/// One word of the academic vocabulary practice: the skill it counts for, the word, its
	/// translation and definition, and up to four distractors.
	/// </summary>
	public class VocabularioAcademicoPracticaData
	{
		public string SkillName { get; set; }
		public string TargetWord { get; set; }
		public string Translation { get; set; }
		public string Definition { get; set; }
		public string Distractor1 { get; set; }
		public string Distractor2 { get; set; }
		public string Distractor3 { get; set; }
		public string Distractor4 { get; set; }
	}
}
