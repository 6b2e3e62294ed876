/*
 * Turns JSON held by an injected IDynamicDataProvider into word book records and category lists.
 * GetDatasetData fetches one dataset's JSON, takes its "MyWordBookDatas" array and hands it to
 * AddMyWordBookDataToList, which maps each dictionary entry onto a MyWordBookData. GetCategories
 * reads the "Categories" array from the provider's ParsedObjects the same way. The provider is the
 * only shared state, so what both lookups see depends on the JSON it holds.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.MyWordBook
{
    public class MyWordBookDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public MyWordBookDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the single-argument constructor first so the field is set before LoadJson runs
        /// on it.
        /// </summary>
        public MyWordBookDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public MyWordBookDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var myWordBookDatasetData = new MyWordBookDatasetData
                                        {
                                            Dataset = dataset,
                                            MyWordBookDatas = new List<MyWordBookData>()
                                        };

            // Indexing a Dictionary with a missing key throws KeyNotFoundException, so a dataset
            // lacking "MyWordBookDatas" fails here instead of returning an empty list.
            var myWordBookDatas = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["MyWordBookDatas"]);
            AddMyWordBookDataToList(myWordBookDatasetData.MyWordBookDatas, myWordBookDatas);

            return myWordBookDatasetData;
        }

        /// <summary>
        /// Appends to the caller's list in place, keeping the JSON array order.
        /// </summary>
        private void AddMyWordBookDataToList(List<MyWordBookData> myWordBookDataList, Dictionary<string, object>[] jsonObjects)
        {
            foreach (Dictionary<string, object> item in jsonObjects)
            {
                // Convert.ToInt32 accepts numeric or string values, so 7 or "7" both give 7, and
                // null gives 0; a non-string value under a text key becomes null through the as
                // cast.
                myWordBookDataList.Add(new MyWordBookData
                                       {
                                           Dataset = System.Convert.ToInt32(item["Dataset"]),
                                           TabRow = System.Convert.ToInt32(item["TabRow"]),
                                           Category = item["Category"] as string,
                                           HighlightCategory = item["HighlightCategory"] as string,
                                           DisplayText = item["DisplayText"] as string,
                                           IconName = item["IconName"] as string,
                                           IsAnimation = System.Convert.ToBoolean(item["IsAnimation"]),
                                           SentenceAudio1 = item["SentenceAudio1"] as string,
                                           SentenceAudio2 = item["SentenceAudio2"] as string
                                       });
            }
        }

      public List<MyWordBookCategory> GetCategories()
      {
        // Reads categories from ParsedObjects directly, not from any single dataset.
        var dictionaries = _dynamicDataProvider.ToArrayOfDictionaries(_dynamicDataProvider.ParsedObjects["Categories"]);
        var myWordBookCategories = new List<MyWordBookCategory>();

        foreach (var dictionary in dictionaries)
        {
          myWordBookCategories.Add(new MyWordBookCategory
                                   {
                                     Name = dictionary["Name"] as string,
                                     Row = System.Convert.ToInt32(dictionary["Row"]),
                                     Order = System.Convert.ToInt32(dictionary["Order"])
                                   });  
        }

        return myWordBookCategories;
      }
   
    }
}
