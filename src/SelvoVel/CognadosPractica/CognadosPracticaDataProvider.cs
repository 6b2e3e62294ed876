/*
 * Builds cognate-practice datasets, each a dataset number plus a list of questions that hold a
 * given word, a target word and three distractors. One path returns four questions written in
 * code. The other reads a dataset from the injected dynamic data provider and maps each question's
 * items onto question fields by their description text. The second constructor loads a JSON string
 * into that same provider before any reads.
 */
using ValneRex.Framework;

namespace SelvoVel.CognadosPractica
{
	public class CognadosPracticaDataProvider
	{
		readonly IDynamicDataProvider _dynamicDataProvider;
		
		public CognadosPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Chaining to the other constructor first stores the provider, so the LoadJson call below
		/// goes to the injected instance.
		/// </summary>
		public CognadosPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
			: this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		/// <summary>
		/// Never touches the provider; the argument is only copied into DatasetNum, and the four
		/// questions are the same whatever number is passed.
		/// </summary>
		public Common.DynamicDataPOCOs.CognadosPracticaDatasetData GetScratchDatasetData(int dataset)
		{
			var spanishDatasetData = new Common.DynamicDataPOCOs.CognadosPracticaDatasetData()
			{
				DatasetNum = dataset,
				Questions = new System.Collections.Generic.List<Common.DynamicDataPOCOs.CognadosPracticaQuestionData>()
			};

			Common.DynamicDataPOCOs.CognadosPracticaQuestionData spanishQuestionData = new Common.DynamicDataPOCOs.CognadosPracticaQuestionData()
			{
				SkillName = "penguin",
				GivenWord = "pingüino",
				TargetWord = "penguin",
				Distractor1 = "pink",
				Distractor2 = "purple",
				Distractor3 = "pencil",
			};
			spanishDatasetData.Questions.Add(spanishQuestionData);

			spanishQuestionData = new Common.DynamicDataPOCOs.CognadosPracticaQuestionData()
			{
				SkillName = "pelican",
				GivenWord = "pelicano",
				TargetWord = "pelican",
				Distractor1 = "pillow",
				Distractor2 = "pulling",
				Distractor3 = "pirate",
			};
			spanishDatasetData.Questions.Add(spanishQuestionData);

			spanishQuestionData = new Common.DynamicDataPOCOs.CognadosPracticaQuestionData()
			{
				SkillName = "coral",
				GivenWord = "coral",
				TargetWord = "coral",
				Distractor1 = "crayon",
				Distractor2 = "court",
				Distractor3 = "coal",
			};

			spanishDatasetData.Questions.Add(spanishQuestionData);


			spanishQuestionData = new Common.DynamicDataPOCOs.CognadosPracticaQuestionData()
			{
				SkillName = "dolphin",
				GivenWord = "delfín",
				TargetWord = "dolphin",
				Distractor1 = "doll",
				Distractor2 = "door",
				Distractor3 = "deal",
			};
			spanishDatasetData.Questions.Add(spanishQuestionData);

			return spanishDatasetData;

		}

		public Common.DynamicDataPOCOs.CognadosPracticaDatasetData GetDatasetData(int dataset)
		{
			var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
			// DatasetNum comes from the JSON's "Dataset" value, not from the dataset argument.
			var datasetNum = System.Convert.ToInt32(datasetJson["Dataset"]);
			var cataSpanishDatasetData = new Common.DynamicDataPOCOs.CognadosPracticaDatasetData()
			{
				DatasetNum = datasetNum,
				Questions = new System.Collections.Generic.List<Common.DynamicDataPOCOs.CognadosPracticaQuestionData>()
			};

			var questionDictionaries = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
			// When the conversion yields null, no questions are read and the result keeps an empty
			// list.
			if (questionDictionaries != null)
			foreach (var questionDictionary in questionDictionaries)
			{
				var spanishQuestionData = new Common.DynamicDataPOCOs.CognadosPracticaQuestionData();
				var questionItemDictionaries = _dynamicDataProvider.ToArrayOfDictionaries(questionDictionary["QuestionItems"]);
				if (questionItemDictionaries != null)
				foreach (var questionItemDictionary in questionItemDictionaries)
				{
					var desc = questionItemDictionary["Description"];
					// Items are matched by exact description text, and other descriptions are
					// ignored; each "as string" leaves a field null when Text is not a string.
					switch (desc.ToString())
					{
						case "Skill Name":
							spanishQuestionData.SkillName = questionItemDictionary["Text"] as string;
							break;
						case "Given Word":
							spanishQuestionData.GivenWord = questionItemDictionary["Text"] as string;
							break;
						case "Given Word In Spanish":
							// Only the exact text "yes" sets true; any other value, including a
							// non-string, sets false.
							if ((questionItemDictionary["Text"] as string) == "yes")
								spanishQuestionData.IsGivenWordSpanish = true;
							else
								spanishQuestionData.IsGivenWordSpanish = false;

							break;
						case "Target Word":
							spanishQuestionData.TargetWord = questionItemDictionary["Text"] as string;
							break;
						case "Distractor1":
							spanishQuestionData.Distractor1 = questionItemDictionary["Text"] as string;
							break;
						case "Distractor2":
							spanishQuestionData.Distractor2 = questionItemDictionary["Text"] as string;
							break;
						case "Distractor3":
							spanishQuestionData.Distractor3 = questionItemDictionary["Text"] as string;
							// A question is added to the list only when its Distractor3 item is
							// reached. A question with no such item is left out. Items after it
							// still change the same object, because the list holds a reference to
							// it.
							cataSpanishDatasetData.Questions.Add(spanishQuestionData);
							break;
					}
				}
			}

			return cataSpanishDatasetData;
		}
	}
}
