/*
 * Defines one syllable dataset: a target word, a grayed-out vowel, review syllables, and lists of
 * letter rotations and of point locations for rotated, normal and collider positions.
 */
using System.Collections.Generic;


namespace QuaviTix.DynamicDataPOCOs
{
	public class SilabasIntroduccionDatasetData
	{
		public int DatasetNum { get; set; }
		public string TargetWord { get; set; }
		public string GrayedOutVowel { get; set; }
		public List<string> ReviewScreenSyllables { get; set; }
		/// <summary>
		/// None of these lists is initialized here, so each is null until it is set.
		/// </summary>
		public List<int> LetterRotation { get; set; }
		public List<Point> LetterLocationsRotated { get; set; }
		public List<Point> LetterLocationsNormal { get; set; }
		public List<Point> LetterColliderLocations { get; set; }
	}
}
