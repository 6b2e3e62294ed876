/*
 * Keeps one letter dataset as public fields: a target letter, two distractors, a path list and a
 * small-letter offset.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{

	public class LasLetrasYSusSonidosIIDatasetData
	{
		/// <summary>
		/// These are fields, not properties, so code that reflects over properties will not find
		/// them.
		/// </summary>
		public int DatasetNumber;
		public string TargetLetter;
		public string Distractor1;
		public string Distractor2;
		public List<PathInfo> Path;
		public Point SmallLetterOffset;
	}
}
