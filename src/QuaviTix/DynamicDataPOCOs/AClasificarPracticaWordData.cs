namespace QuaviTix.DynamicDataPOCOs
{
	/// <summary>
	/// One word of the sorting practice: the skill it counts for, the word, the category (hoop)
	/// it belongs in and the article of its category's transition audio.
	/// </summary>
	public class AClasificarPracticaWordData
	{
		public string SkillName { get; set; }
		public string Word { get; set; }
		public string Category { get; set; }
		public string Artcle { get; set; }
	}
}
