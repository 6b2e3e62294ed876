/*
 * Turns one dataset's dynamic JSON into a VelosilabasDatasetData, holding its number and a list of
 * syllable text and audio-name pairs in the JSON's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.Velosilabas
{
	public class VelosilabasDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public VelosilabasDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Loads the given JSON into the provider first, so that GetDatasetData reads from it.
		/// </summary>
		public VelosilabasDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public VelosilabasDatasetData GetDatasetData(int dataset)
		{
			var dict = _dynamicDataProvider.GetDatasetJson(dataset);

			var datasetData = new VelosilabasDatasetData
			{
				DatasetNum = Convert.ToInt32((dict["DatasetNum"])),
				Syllables = new List<VelosilabasSyllableData>()
			};

			var syllableDictionary = _dynamicDataProvider.ToArrayOfDictionaries(dict["Syllables"]).ToList();

			foreach (var syllableData in syllableDictionary)
			{
				var syllable = new VelosilabasSyllableData
				{
					Syllable = (string)syllableData["Syllable"],
					Audio = (string)syllableData["Audio"]
				};

				datasetData.Syllables.Add(syllable);
			}

			return datasetData;
		}
	}
}
