/*
 * Holds one numbered dataset as a list of string keys each mapped to a list of strings; the
 * constructor leaves Data null.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class SpecialEffectsDataset
	{
		public int DatasetNumber { get; set; }
		public List<SpecialEffectsDatum> Data { get; set; }

		public SpecialEffectsDataset()
		{ }
	}

	public class SpecialEffectsDatum
	{
		public string Key { get; set; }
		public List<string> Value { get; set; }

		public SpecialEffectsDatum()
		{ }
	}
}
