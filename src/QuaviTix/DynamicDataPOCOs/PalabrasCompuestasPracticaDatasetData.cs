/*
 * Lists a dataset of compound-word entries. Each entry has the word and its translation, both
 * parts with their English, audio and type, and an explanation.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class PalabrasCompuestasPracticaDatasetData
	{
		public int DatasetNum { get; set; } 
		public List <PalabrasCompuestasPracticaData > Data { get; set; }
		
		/// <summary>
		/// Data starts empty rather than null, so entries can be added at once.
		/// </summary>
		public PalabrasCompuestasPracticaDatasetData()
		{
			this.Data = new List <PalabrasCompuestasPracticaData>();
		}
	}
	
	public class PalabrasCompuestasPracticaData
	{
		/// <summary>
		/// Each entry also carries its own dataset name and lesson name as strings, separate from
		/// the integer DatasetNum on the container.
		/// </summary>
		public string DatasetName { get; set; }
		public string LessonName { get; set; }
		public string SkillName { get; set; }
		public string Word { get; set; }
		public string Translation { get; set; }
		public string FirstWord { get; set; }
		public string FirstWordEng { get; set; }
		public string FirstWordAudio { get; set; }
		public string SecondWord { get; set; }
		public string SecondWordEng { get; set; }
		public string SecondWordAudio { get; set; }
		public string Explanation { get; set; }
		public string FirstWordType { get; set; }
		public string SecondWordType { get; set; }
	}
}
