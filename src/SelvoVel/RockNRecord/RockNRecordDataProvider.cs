/*
 * Reads one dataset from the dynamic data provider and builds a RockNRecordData from it: the
 * Dataset string, then one PhraseData for each phrase dictionary, in source order.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.RockNRecord
{
	public class RockNRecordDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public RockNRecordDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Chains to the other constructor so the field is set first, then loads the JSON into the
		/// provider so that later GetDatasetData calls read from it.
		/// </summary>
		public RockNRecordDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public RockNRecordData GetDatasetData(int dataset)
		{
			var datasetDictionary = _dynamicDataProvider.GetDatasetJson(dataset);

			var data = new RockNRecordData
			{
				Dataset = datasetDictionary["Dataset"] as string,
			};

			// A null result leaves PhraseDatas with no added entries instead of failing.
			var phraseDictionaries = _dynamicDataProvider.ToArrayOfDictionaries(datasetDictionary["PhraseDatas"]);
			if (phraseDictionaries != null) foreach (var phraseDictionary in phraseDictionaries) data.PhraseDatas.Add(ConvertDictionaryToPhraseData(phraseDictionary));

			return data;
		}

		/// <summary>
		/// Per the IDictionary contract, a missing key throws; a present value that is not a string
		/// becomes null through the as cast.
		/// </summary>
		private static RockNRecordData.PhraseData ConvertDictionaryToPhraseData(IDictionary<string, object> d)
		{
			return new RockNRecordData.PhraseData
			{
				PhraseNum = d["PhraseNum"] as string,
				Phrase = d["Phrase"] as string,
				PhraseAudio = d["PhraseAudio"] as string,
				LangAudio = d["LangAudio"] as string,
				PhraseStillShot = d["PhraseStillShot"] as string,
				PhraseAudioFromVideo = d["PhraseAudioFromVideo"] as string,
				PhraseVideo = d["PhraseVideo"] as string,
				PhraseVideoSlow = d["PhraseVideoSlow"] as string
			};
		}
	}
}
