/*
 * Reads one dataset from the dynamic data provider and builds a RockNTalkData from it. The data
 * holds the dataset, recap, video, still and intro replay names, plus one PhraseData for each
 * phrase dictionary in source order.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.RockNTalk
{
	public class RockNTalkDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public RockNTalkDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Chains to the other constructor so the field is set first, then loads the JSON that
		/// later GetDatasetData calls read.
		/// </summary>
		public RockNTalkDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public RockNTalkData GetDatasetData(int dataset)
		{
			var datasetDictionary = _dynamicDataProvider.GetDatasetJson(dataset);

			var data = new RockNTalkData
			{
				Dataset = datasetDictionary["Dataset"] as string,
				Recap = datasetDictionary["Recap"] as string,
				Video = datasetDictionary["Video"] as string,
				StillShot = datasetDictionary["StillShot"] as string,
				IntroReplay = datasetDictionary["IntroReplay"] as string,
			};

			// A null result leaves PhraseDatas with no added entries.
			var phraseDictionaries = _dynamicDataProvider.ToArrayOfDictionaries(datasetDictionary["PhraseDatas"]);
			if (phraseDictionaries != null) foreach (var phraseDictionary in phraseDictionaries) data.PhraseDatas.Add(ConvertDictionaryToPhraseData(phraseDictionary));

			return data;
		}

		/// <summary>
		/// Per the IDictionary contract, a missing key throws; non-string values become null
		/// through the as cast.
		/// </summary>
		private static RockNTalkData.PhraseData ConvertDictionaryToPhraseData(IDictionary<string, object> d)
		{
			return new RockNTalkData.PhraseData
			{
				PhraseNum = d["PhraseNum"] as string,
				Phrase = d["Phrase"] as string,
				PhraseStillShot = d["PhraseStillShot"] as string,
				PhraseAudio = d["PhraseAudio"] as string,
				LangAudio = d["LangAudio"] as string,
				PhraseVideo = d["PhraseVideo"] as string,
				PhraseVideoSlow = d["PhraseVideoSlow"] as string
			};
		}
	}
}
