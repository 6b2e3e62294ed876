/*
 * Builds vowel-practice question sets from dynamic JSON data. The wrapped provider can be loaded
 * with JSON at construction, and GetDatasetData then turns one dataset's question items into
 * question objects by matching each item's Description.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

// ReSharper disable once CheckNamespace
namespace SelvoVel.VocalesPractica
{
	public class VocalesPracticaDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public VocalesPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Loads the JSON at construction so that later GetDatasetData calls can read it.
		/// </summary>
		public VocalesPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public VocalesPracticaDatasetData GetDatasetData(int dataset)
		{
			var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);
			// Convert.ToInt32 turns a null Dataset entry into 0 rather than throwing.
			var datasetNum = Convert.ToInt32(datasetData["Dataset"]);
			var returnValue = new VocalesPracticaDatasetData { DatasetNum = datasetNum, Questions = new List<VocalesPracticaQuestionData>() };

			var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["QuestionInfos"]);
			// When there is no question list, Questions stays empty.
			if (questionInfos != null)
			{
				foreach (var questionInfo in questionInfos)
				{
					var questionData = new VocalesPracticaQuestionData();
					var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);

					if (questionItems != null)
					{
						foreach (var questionItem in questionItems)
						{
							var description = questionItem["Description"];
							switch (description.ToString())
							{
								case "Skill Name": questionData.SkillName = questionItem["Text"] as string; break;
								case "Word": questionData.Word = questionItem["Text"] as string; break;
								case "Target Vowel": questionData.TargetVowel = questionItem["Text"] as string; break;
								case "Distractor1": questionData.Distractor1 = questionItem["Text"] as string; break;
								// A question is added only when its Distractor2 item is reached. A
								// question with no Distractor2 is dropped, a repeated Distractor2
								// adds the same object twice, and items after it still change the
								// object already added.
								case "Distractor2": questionData.Distractor2 = questionItem["Text"] as string; returnValue.Questions.Add(questionData);  break;
							}
						}
					}
				}
			}


			return returnValue;
		}
	}
}
