/*
 * Builds a VocabularioAcademicoPracticaDatasetData from one dataset held by an
 * IDynamicDataProvider. Either constructor stores the provider, and the second also loads JSON
 * into it. GetDatasetData then reads the dataset number and walks every QuestionInfos entry. For
 * each entry it fills one VocabularioAcademicoPracticaData from that entry's QuestionItems,
 * choosing the field by each item's Description.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica
{
    internal class VocabularioAcademicoPracticaDataProvider
	{
		#region Member Variables
		/// <summary>
		/// Saved from the constructor.
		/// </summary>
		private readonly IDynamicDataProvider _dynamicDataProvider = null;
		#endregion

		/// <summary>
		/// Stores the provider without loading anything, so GetDatasetData reads whatever JSON the
		/// provider already holds.
		/// </summary>
		public VocabularioAcademicoPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

        /// <summary>
        /// Just saves dynamicDataProvider and loads the json.
        /// </summary>
        public VocabularioAcademicoPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            // Runs after the chained constructor has stored the provider, so the field is set
            // here.
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Transforms the dataset JSON into a class.
        /// </summary>
        public VocabularioAcademicoPracticaDatasetData GetDatasetData(int dataset)
		{
            var pageData = _dynamicDataProvider.GetDatasetJson(dataset);
		    // The number comes from the JSON's Dataset field, not from the argument.
		    // Convert.ToInt32 turns a null value into 0 and throws on text that isn't a number.
		    var dataSet = System.Convert.ToInt32(pageData["Dataset"]);
            var vocabularioAcademicoPracticaDatasetData = new VocabularioAcademicoPracticaDatasetData { DatasetNum = dataSet };

            // Every activity has a QuestionInfos element.
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(pageData["QuestionInfos"]);
			// With no QuestionInfos, the result carries only DatasetNum.
			if (questionInfos == null)
				return vocabularioAcademicoPracticaDatasetData;

		    foreach (var val in questionInfos)
		    {
		        const string questionItems = "QuestionItems";

                // A new object for each question, so any field that no item names stays null.
                var data = new VocabularioAcademicoPracticaData();

                // We get an array of dictionaries from data.
                // This array is the answer options and answers.
                var dataItems = _dynamicDataProvider.ToArrayOfDictionaries(val[questionItems]);
                // A question with no items is skipped and adds nothing to Data.
                if (dataItems == null)
                    continue;

                foreach (var dataItem in dataItems)
                {
                    const string description = "Description";

                    // Description names the skill, the target word, the translation,
                    //  the definition, or a distractor.
		            var descriptionType = dataItem[description];

                    // Description must match a case exactly, down to spacing and letter case. An
                    // unknown description is ignored, and a repeated one overwrites the Text
                    // stored earlier.
                    switch (descriptionType.ToString())
                    {
                        case "Skill Name":
                            // The as cast gives null when Text is not a string, so the field is
                            // left null rather than throwing.
                            data.SkillName    = dataItem["Text"] as string;
                            break;
                        case "Target Word":
                            data.TargetWord  = dataItem["Text"] as string;
                            break;
                        case "Translation":
                            data.Translation   = dataItem["Text"] as string;
                            break;
                        case "Definition":
                            data.Definition = dataItem["Text"] as string;
                            break;
                        case "Distractor 1":
                            data.Distractor1    = dataItem["Text"] as string;
                            break;
                        case "Distractor 2":
                            data.Distractor2    = dataItem["Text"] as string;
                            break;
                        case "Distractor 3":
                            data.Distractor3    = dataItem["Text"] as string;
                            break;
                        case "Distractor 4":
                            data.Distractor4    = dataItem["Text"] as string;
                            break;
                    }
		        }
                // Adds the data of this question to the dataset.
            vocabularioAcademicoPracticaDatasetData.Data.Add(data);
		    }
		    // Data holds one entry for each question that had items, in JSON order.
		    return vocabularioAcademicoPracticaDatasetData;
        }
    }
}
