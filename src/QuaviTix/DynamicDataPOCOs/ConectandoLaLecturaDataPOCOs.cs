/*
 * Nests three levels. A dataset with one question type holds questions, each with text, audio and
 * a skill name, and each question holds its own list of options made of text and audio.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class ConectandoLaLecturaDatasetData
	{
		public int DatasetNum { get; set; }
		/// <summary>
		/// QuestionType is set once for each dataset, so every question in that dataset shares it.
		/// </summary>
		public string QuestionType { get; set; }
		public List<ConectandoLaLecturaQuestionData> Questions { get; set; }
	}
	
	public class ConectandoLaLecturaQuestionData
	{
		public string QuestionText { get; set; }
        public string SkillName { get; set; }
        public string QuestionAudio { get; set; }
		public List<ConectandoLaLecturaOptionData> Options { get; set; }	
	}
	
	public class ConectandoLaLecturaOptionData
	{
		public string OptionText { get; set; }
        public string OptionAudio { get; set; }
	}

}
