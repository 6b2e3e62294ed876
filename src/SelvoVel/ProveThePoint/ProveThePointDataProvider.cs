/*
 * Builds a ProveThePointDataCollection for one dataset from JSON served by the injected dynamic
 * data provider. Each question's items are matched by their Description and copied into one
 * ProveThePointData. Items are read in order, so a "Correct Index" item relies on an earlier
 * "Passage" item having filled Choices.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ProveThePoint
{
	public class ProveThePointDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public ProveThePointDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		public ProveThePointDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
			: this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public ProveThePointDataCollection GetDatasetData(int dataset)
		{
			var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

			var resultDataset = Convert.ToInt32(datasetJson["Dataset"]);

			var result = new ProveThePointDataCollection { Dataset = resultDataset };

			var questions = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);

			if (questions != null)
				foreach (var question in questions)
				{
					var data = new ProveThePointDataCollection.ProveThePointData();

					var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);

					if (questionItems != null)
					{
						foreach (var questionItem in questionItems)
						{

							string text = questionItem["Text"].ToString();

							switch (questionItem["Description"].ToString())
							{
								case "First Skill Name":
									data.FirstSkillName = text;
									break;
								case "Passage":
									// Collapses space runs, then drops spaces around pipes. For
									// example, "a  |  b||c" becomes "a | b||c", then "a|b||c",
									// giving choices a, b, c and text "a b\n\nc".
									text = System.Text.RegularExpressions.Regex.Replace(text, "  +", " ");
									text = System.Text.RegularExpressions.Regex.Replace(text, " ?\\| ?", "|");
									data.Choices = new List<string>(text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries));
									data.Text = text.Replace("||", "\n\n").Replace("|", " ");
									break;
								case "Correct Index":
									// The index text is 1-based, so "2" selects Choices[1].
									data.CorrectChoice = data.Choices[int.Parse(text) - 1];
									break;
								case "Second Skill Name":
									data.SecondSkillName = text;
									break;
								case "Correct Reason":
									// The correct reason joins Reasons in item order along with
									// the distractors, so its position in the list follows the
									// source items.
									data.Reasons.Add(text);
									data.CorrectReason = text;
									break;
								case "Distractor 1":
								case "Distractor 2":
								case "Distractor 3":
									data.Reasons.Add(text);
									break;
							}
						}
						// A question is added only when its QuestionItems convert to a non-null
						// array.
						result.Data.Add(data);
					}
				}
			return result;
		}
	}
}
