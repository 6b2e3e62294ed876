/*
 * Base provider that keeps the dynamic data provider for subclasses, can load a JSON string at
 * construction, and turns one dataset's dictionary into PassageData with trimmed pages and
 * glossary words and with numeric and boolean fields converted.
 */
using System;
using SelvoVel.Passage;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.TimeToRead
{
	public class TimeToReadDataProvider
	{
		protected readonly IDynamicDataProvider DynamicDataProvider;
		public string CurrentlyLoadedJsonFile { get; private set; }

		public TimeToReadDataProvider (IDynamicDataProvider dynamicDataProvider)
		{
			DynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Chains to the other constructor first, so the field is assigned before LoadJson uses it.
		/// </summary>
		public TimeToReadDataProvider (string json, IDynamicDataProvider dynamicDataProvider)
			: this (dynamicDataProvider)
		{
			DynamicDataProvider.LoadJson (json);
		}

		public PassageData GetPassageData (int dataset)
		{
			var dataDictionary = DynamicDataProvider.GetDatasetJson (dataset);
			var pages = DynamicDataProvider.ToStringList (dataDictionary ["Pages"]);
			// Trims every page and glossary word; ConvertAll builds new lists rather than editing
			// in place.
			pages = pages.ConvertAll(x => x.Trim());
			var glossaryWords = DynamicDataProvider.ToStringList (dataDictionary ["GlossaryWords"]);
			glossaryWords = glossaryWords.ConvertAll(x => x.Trim());
			return new PassageData (dataset, Convert.ToString (dataDictionary ["Title"]), pages, glossaryWords) {
				DataSet = dataset,
				Grade = Convert.ToInt32 (dataDictionary ["Grade"]),
				Type = (PassageType)Convert.ToInt16 (dataDictionary ["PassageType"]),
				Difficulty = (PassageDifficulty)Convert.ToInt16 (dataDictionary ["PassageDifficulty"]),
				OmitTitle = Convert.ToBoolean (dataDictionary ["OmitTitle"]),
				Title = Convert.ToString (dataDictionary ["Title"]),
			};
		}
	}
}
