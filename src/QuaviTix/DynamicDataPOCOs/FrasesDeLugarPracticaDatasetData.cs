/*
 * Lays out a dataset of placement items. Each item names a skill and a target item and lists
 * background objects with their z-indexes. It also fixes one target hotspot and three distractors,
 * and each of these has an X and Y position, a z-index, a graphic and an audio name.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class FrasesDeLugarPracticaDatasetData
	{
		public int DatasetNum { get; set; }
		public List<FrasesDeLugarPracticaObjectData> ObjectDataList { get; set; }
	}

	public class FrasesDeLugarPracticaObjectData
	{
        public string SkillName { get; set; }
        /// <summary>
        /// A background object carries only a name and an integer z-index.
        /// </summary>
        public List<BackgroundObject> BackgroundObjects { get; set; }

        public string TargetItem { get; set; }
		public int TargetLocationX { get; set; }
		public int TargetLocationY { get; set; }

		public int TargetHotspotGraphicZIndex { get; set; }
		public string TargetHotspotGraphic { get; set; }
		public string TargetHotspotAudio { get; set; }

		/// <summary>
		/// Distractors use property sets numbered 1 to 3 rather than a list, so a fourth distractor
		/// means adding five new properties to this class.
		/// </summary>
		public int DistractorLocationX1 { get; set; }
		public int DistractorLocationY1 { get; set; }
		public int DistractorGraphicZIndex1 { get; set; }
		public string DistractorAudio1 { get; set; }
		public string DistractorGraphic1 { get; set; }

		public int DistractorLocationX2 { get; set; }
		public int DistractorLocationY2 { get; set; }
		public int DistractorGraphicZIndex2 { get; set; }
		public string DistractorAudio2 { get; set; }
		public string DistractorGraphic2 { get; set; }

		public int DistractorLocationX3 { get; set; }
		public int DistractorLocationY3 { get; set; }
		public int DistractorGraphicZIndex3 { get; set; }
		public string DistractorAudio3 { get; set; }
		public string DistractorGraphic3 { get; set; }
	}

    /// <summary>
    /// Shared by every practice item that lists background objects, and it holds nothing beyond a
    /// name and a z-index.
    /// </summary>
    public class BackgroundObject
    {
        public string Name { get; set; }
        public int Zindex { get; set; }
    }
}
