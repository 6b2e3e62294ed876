using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using SelvoVel.Framework;

namespace SelvoVel.BrilliantBugs
{
	/// <summary>
	/// Brilliant bugs data provider.
	/// </summary>
	public class BrilliantBugsDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		/// <summary>
		/// Initializes a new instance of the <see cref="BrilliantBugsDataProvider"/> class.
		/// </summary>
		/// <param name="dynamicDataProvider">Dynamic Data Provider.</param>
		public BrilliantBugsDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
            // The provider is stored without a null check. A null argument surfaces later, as an
            // exception from the constructor that loads JSON or from GetDatasetData.
            _dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SelvoVel.BrilliantBugs.BrilliantBugsDataProvider"/> class.
		/// </summary>
		/// <param name="json">JSON.</param>
		/// <param name="dynamicDataProvider">Dynamic Data Provider.</param>
        public BrilliantBugsDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
            // The JSON is loaded into the shared provider before any lookup. It must run before
            // GetDatasetData for that dataset can be found.
            _dynamicDataProvider.LoadJson(json);
		}

        /// <summary>
        /// Gets the dataset data.
        /// </summary>
        /// <returns>The dataset data.</returns>
        /// <param name="dataset">Dataset.</param>
		public BrilliantBugsData GetDatasetData(int dataset)
		{
            //Locate the dataset
            var jsonDataset = _dynamicDataProvider.GetDatasetJson(dataset);
            // Convert.ToInt32 accepts the number whether it was parsed as a long, double or
            // string. A missing "Dataset" key throws KeyNotFoundException.
            var datasetId = Convert.ToInt32(jsonDataset["Dataset"]);

            //Go through the dataset and pull out the relevant pieces
            var data = new BrilliantBugsData { Dataset = (int)datasetId };
            // A null result means the dataset has no questions, which yields an empty Words list
            // rather than an error.
            var questions = _dynamicDataProvider.ToArrayOfDictionaries(jsonDataset["QuestionInfos"]);
            if (questions != null)
            {
                foreach (var question in questions)
                {
                    //Retrieve the word out
                    var word = new BrilliantBugsData.Word();
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                    // A question whose items convert to null adds no word, so Words can be shorter
                    // than the question list.
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            var qiType = questionItem["QuestionItemType"];
                            // For a question with several items of the same type, the last one
                            // wins. Type 5 and unknown types are ignored. Each item must carry
                            // "Text" for types 0, 4 and 6, or the lookup throws.
                            switch (Convert.ToInt32(qiType))
                            {
                                case 0:
                                    // "as string" turns a non-string Text into null instead of
                                    // throwing.
                                    word.Text = questionItem["Text"] as string;
                                    break;

                                case 4:
                                    word.Sentence = questionItem["Text"] as string;
                                    break;

                                case 6:
                                    word.SkillName = questionItem["Text"] as string;
                                    break;

                                case 5:
                                    break;
                            }
                        }
                        data.Words.Add(word);
                    }
                }
            }
            return data;
		}
	}
}
