/*
 * Builds a StopTheTimeBugsDatasetData from JSON held by an injected dynamic data provider. The
 * two-argument constructor first loads a JSON string into that provider. GetDatasetData then reads
 * one dataset's scalar fields and its question array, and AddQuestionsToList turns each question
 * dictionary into a question object. The provider is the only state, and it is shared with whoever
 * passed it in.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.StopTheTimeBugs
{
	public class StopTheTimeBugsDataProvider
	{
		readonly IDynamicDataProvider _dynamicDataProvider;

		public StopTheTimeBugsDataProvider (IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Chains to the single-argument constructor so the field is assigned before LoadJson is
		/// called on it.
		/// </summary>
		public StopTheTimeBugsDataProvider (string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson (json);
		}

		public StopTheTimeBugsDatasetData GetDatasetData (int dataset)
		{
			var datasetJson = _dynamicDataProvider.GetDatasetJson (dataset);

			var datasetData = new StopTheTimeBugsDatasetData { 
				Dataset = dataset,
				Questions = new System.Collections.Generic.List<StopTheTimeBugsQuestionData>{ }
			};
			// Convert.ToInt32 is used instead of a cast because a boxed number of another type,
			// such as a long, would make an (int) unbox throw.
			datasetData.NumberOfQuestions = System.Convert.ToInt32(datasetJson ["NumberOfQuestions"]);
			datasetData.QuestionMode = System.Convert.ToInt32(datasetJson ["QuestionMode"]);
			// The (string) cast passes null through but throws InvalidCastException if the value
			// is not a string.
			datasetData.ReviewHeaderLeft = (string)datasetJson ["ReviewHeaderLeft"];
			datasetData.ReviewHeaderRight = (string)datasetJson ["ReviewHeaderRight"];
			datasetData.HasQuestionIcons = System.Convert.ToBoolean(datasetJson ["HasQuestionIcons"]);
			datasetData.TargetSkill = (string)datasetJson ["TargetSkill"];

			// Appends to the empty list created above, so questions keep the order of the JSON
			// array.
			AddQuestionsToList(datasetData.Questions, _dynamicDataProvider.ToArrayOfDictionaries (datasetJson ["Questions"]))
				;
			return datasetData;
		}

		/// <summary>
		/// Adds one question per dictionary, in array order; an empty array leaves the list
		/// unchanged.
		/// </summary>
		private void AddQuestionsToList(System.Collections.Generic.List<StopTheTimeBugsQuestionData> questionList, System.Collections.Generic.Dictionary<string, object> [] jsonObjects)
		{
			for (int i = 0; i < jsonObjects.Length; i++) {
				System.Collections.Generic.Dictionary<string, object> jsonObject = jsonObjects [i];
				questionList.Add (new StopTheTimeBugsQuestionData { 
					QuestionNum =System.Convert.ToInt32(jsonObject["QuestionNum"]),
					Question = (string)jsonObject["Question"],
					PartOfQuestion = (string)jsonObject["PartOfQuestion"],
					CorrectAnswer = (string)jsonObject["CorrectAnswer"],
					Distractor = (string)jsonObject["Distractor"],
					CorrectFeedbackText = (string)jsonObject["CorrectFeedbackText"],
					PartOfCorrect = (string)jsonObject["PartOfCorrect"]
				});
			}
		}
	}
}
