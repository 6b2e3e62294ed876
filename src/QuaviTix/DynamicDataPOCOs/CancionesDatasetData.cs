/*
 * Carries a dataset number, the skill to score and a list of options, each a text with its audio.
 * Options starts null because nothing initializes it.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    public class CancionesDatasetData
	{
		public int DatasetNum { get; set; }
		public string SkillToScore { get; set; }
		public List<CancionesOptionData> Options { get; set; }
	}

	public class CancionesOptionData
	{
		public string OptionText { get; set; }
		public string OptionAudio { get; set; }
	}
}
