/*
 * Keeps one dataset: a target letter with its audio and four distractors, stored as separate
 * numbered properties rather than a list.
 */
namespace QuaviTix.DynamicDataPOCOs
{
	public class RescatandoLetrasYMarcianosDatasetData
	{
		public int DatasetNum { get; set; }
		public string TargetLetter { get; set; }
		public string TargetAudio { get; set; }
		public string Distractor1 { get; set; }
		public string Distractor2 { get; set; }
		public string Distractor3 { get; set; }
	    public string Distractor4 { get; set; }
	}
}
