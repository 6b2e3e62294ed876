/*
 * Describes one phoneme-removal item: a target phoneme and its location, the initial word split
 * into up to four phonemes, the shortened word, English for both words, and two distractors.
 */
namespace QuaviTix.DynamicDataPOCOs
{
	public class QuitandoSonidosPracticaData
	{
        public string SkillName { get; set; }

		public string TargetPhoneme { get; set; }

		/// <summary>
		/// PhonemeLocation is plain text, and nothing here limits it to a set of values.
		/// </summary>
		public string PhonemeLocation { get; set; }

		public string InitialWord { get; set; }

		public string InitialWordEng { get; set; }

		public string FirstPhoneme { get; set; }

		public string SecondPhoneme { get; set; }

		public string ThirdPhoneme { get; set; }

		public string FourthPhoneme { get; set; }
		
		public string ShortenedWord { get; set; }
		
		public string ShortenedWordEng { get; set; }

		public string FirstDistractor { get; set; }

		public string SecondDistractor { get; set; }
	}
}
