/*
 * Lays out a dataset of target items alongside a separate list of distractor hotspots. Each target
 * has graphics, several feedback audio names and its own list of correct hotspots, and all
 * hotspots share one type that holds audio, a graphic and X, Y and Z coordinates.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class FrasesDeLugarPruebaDatasetData
	{
		public int DatasetNum { get; set; }
		public List<FrasesDeLugarPruebaTargetData> TargetItems { get; set; }
	    /// <summary>
	    /// Distractor hotspots belong to the dataset as a whole, not to any one target.
	    /// </summary>
	    public List<FrasesDeLugarPruebaHotspotData> DistractorHotspots { get; set; }
	}

	public class FrasesDeLugarPruebaTargetData
	{
        public string SkillName { get; set; }
		public string TargetGraphic { get; set; }
		public string PlacedGraphic { get; set; }
		public string TimeOutAudio { get; set; }
		public string IncorrectLocationAudio { get; set; }
		/// <summary>
		/// CorrectHotspot is a list even though its name is singular, so a target may have zero,
		/// one or several correct spots.
		/// </summary>
		public List<FrasesDeLugarPruebaHotspotData> CorrectHotspot { get; set; }

		public string IncorrectItemAudio { get; set; }
		public string ForceCorrectItemAudio { get; set; }
	}

	public class FrasesDeLugarPruebaHotspotData
	{
		public string HotspotAudio { get; set; }
		public string HotspotGraphic { get; set; }
		public int HotspotXCoord { get; set; }
		public int HotspotYCoord { get; set; }
		public int HotspotZCoord { get; set; }
	}
}
