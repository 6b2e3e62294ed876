/*
 * Keeps one dataset's target words, target sentence and presentation settings. Every value besides
 * DatasetNum is a string or a string list, and the lists start null.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class ALeerDatasetData
	{
		public int DatasetNum { get; set; }
		public List<string> TargetWords { get; set; }
		public List<string> TargetSentence { get; set; }
		public string BackgroundType { get; set; }
		/// <summary>
		/// The X and Y locations, the pitch and the recording length are stored as text, so any
		/// numeric use of them needs parsing first.
		/// </summary>
		public string TypeLocationX { get; set; }
		public string TypeLocationY { get; set; }
		public string Pitch { get; set; }
		public string SentenceRecordingLength { get; set; }
	}
}
