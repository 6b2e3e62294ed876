/*
 * Turns the JSON content of one numbered data set into a MyKindOfArtDatasetData holding titles,
 * stories and story details. Each story carries its glossary words and text lines. All reading
 * goes through the injected IDynamicDataProvider, and the JSON constructor loads the source into
 * it first. GetDatasetData then fetches the set's JSON, turns each section into field
 * dictionaries, and passes them to three private methods that copy the fields into typed objects.
 * That provider is the only state, and every call shares it.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.MyKindOfArt
{
    /// <summary>
    /// MyKindOfArtDataProvider
    /// </summary>
    public class MyKindOfArtDataProvider
    {
        /// <summary>
        /// Every read in this class goes through this field, including the nested glossary and text
        /// arrays read in AddStoriesToList.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        #region Constructors

        /// <summary>
        /// MyKindOfArtDataProvider
        /// </summary>
        public MyKindOfArtDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the activity information from the given json.
        /// </summary>
        /// <param name="json">The json that contains the activity information.</param>
        public MyKindOfArtDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            // This runs after the chained constructor, so _dynamicDataProvider is already assigned
            // when the JSON is loaded into it.
            _dynamicDataProvider.LoadJson(json);
        }

        #endregion

        /// <summary>
        /// Get data for a particular data set.
        /// </summary>
        public MyKindOfArtDatasetData GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);

            var activityData = new MyKindOfArtDatasetData
            {
                DatasetNumber = dataset,
                Titles = new List<MyKindOfArtTitleData>(),
                Stories = new List<MyKindOfArtStoryData>()
            };

            // Titles, Stories and StoryDetails each become a sequence of field dictionaries, which
            // the Add methods below read by key.
            var titleObjects = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["Titles"]);
            var storyObjects = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["Stories"]);
            var storyDetailObjects = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["StoryDetails"]);

            // Each method appends to the list it is given, so the results keep the order of the
            // JSON arrays.
            AddTitlesToList(activityData.Titles, titleObjects);
            AddStoriesToList(activityData.Stories, storyObjects);
            AddStoryDetails(activityData.StoryDetails, storyDetailObjects);

            return activityData;
        }

        #region Private Methods

        private void AddTitlesToList(List<MyKindOfArtTitleData> list, IEnumerable<Dictionary<string, object>> jsonObjects)
        {
            foreach (var thisObject in jsonObjects)
            {
                // Convert.ToInt32 turns a null value into 0 and throws on text that is not a
                // number. The as cast leaves Title null when the value is not a string.
                var thisTitle = new MyKindOfArtTitleData
                {
                    TitleNumber = System.Convert.ToInt32(thisObject["TitleNumber"]),
                    Title = thisObject["Title"] as string
                };
                list.Add(thisTitle);
            }
        }

        private void AddStoriesToList(List<MyKindOfArtStoryData> list, IEnumerable<Dictionary<string, object>> jsonObjects)
        {
            foreach (var thisObject in jsonObjects)
            {
                // Glossary words and text lines are both read from nested arrays inside the same
                // story object.
                var currentActivity = new MyKindOfArtStoryData {StoryNumber = System.Convert.ToInt32(thisObject["StoryNumber"])};

                var glossaryWords = _dynamicDataProvider.ToArrayOfDictionaries(thisObject["GlossaryWords"]);
                foreach (var thisWord in glossaryWords)
                {
                    // Reading stops at the first glossary word equal to n/a, and that entry and
                    // every one after it are dropped, so words [a, n/a, b] yield only a. This
                    // explicit cast throws if Word holds a non-string value.
                    if ((string) thisWord["Word"] == "n/a")
                        break;

                    var glossaryWord = new MyKindOfArtGlossaryData
                    {
                        WordNumber = System.Convert.ToInt32(thisWord["WordNumber"]),
                        Word = thisWord["Word"] as string,
                        WordText = thisWord["WordText"] as string,
                        Definition = thisWord["Definition"] as string,
                        PartOfSpeech = thisWord["PartOfSpeech"] as string
                    };

                    currentActivity.GlossaryWords.Add(glossaryWord);
                }

                var storyText = _dynamicDataProvider.ToStringArray(thisObject["StoryText"]);
                foreach (var thisLine in storyText)
                {
                    // Text lines follow the same sentinel rule: the first n/a line and all lines
                    // after it are skipped.
                    if (thisLine == "n/a")
                        break;
                    
                    string thisLineString = thisLine;
                    currentActivity.StoryText.Add(thisLineString);
                }
                list.Add(currentActivity);
            }
        }

        private void AddStoryDetails(List<MyKindOfArtStoryDetailData> list, IEnumerable<Dictionary<string, object>> jsonObjects)
        {
            foreach (var thisObject in jsonObjects)
            {
                // Only Detail and Location are copied. A value that is not a string becomes null
                // through the as cast.
                var thisStoryDetail = new MyKindOfArtStoryDetailData
                    {
                        Detail = thisObject["Detail"] as string, 
                        Location = thisObject["Location"] as string
                    };
                list.Add(thisStoryDetail);
            }
        }

        #endregion
    }
}
