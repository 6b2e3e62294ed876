/*
 * Reads one numbered dataset from a dynamic data provider as a string-keyed dictionary and turns
 * its fields into test-section values and wire entities. The scalar getters each read one key of
 * the cached dataset. GetTestQuestions walks the question array and builds each question from its
 * options, media items and optional passage through private helpers that share the same provider
 * conversions. GetProgressDict looks at nearby dataset numbers to count questions in the same form
 * and unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    public class PreAndPlacementTestDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// Holds the dataset dictionary fetched with the dataset number as a string key, and every
        /// getter reads from it. The JSON constructor replaces it after loading new data.
        /// </summary>
        private Dictionary<string, object> _datasetJson;

        public PreAndPlacementTestDataProvider(IDynamicDataProvider dynamicDataProvider, int dataset)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _datasetJson = _dynamicDataProvider.Get<Dictionary<string, object>>(dataset.ToString());
        }

        /// <summary>
        /// Runs the other constructor first, which fetches from the provider's existing data. It
        /// then loads the given JSON and fetches the dataset again, so the cache reflects the
        /// loaded content.
        /// </summary>
        public PreAndPlacementTestDataProvider(string json, IDynamicDataProvider dynamicDataProvider, int dataset) :this(dynamicDataProvider, dataset)
        {
            _dynamicDataProvider.LoadJson(json);
            _datasetJson = _dynamicDataProvider.Get<Dictionary<string, object>>(dataset.ToString());
        }

        public string GetTestSectionId()
        {
            return _datasetJson["TestSectionID"].ToString();
        }

        public string GetTestSectionInstanceId()
        {
            // A null instance id is reported as "0" instead of throwing on ToString.
            return _datasetJson["TestSectionInstanceId"] == null
                ? "0"
                : _datasetJson["TestSectionInstanceId"].ToString();
        }

        public string GetTestSectionName()
        {
            return (string)_datasetJson["TestSectionName"];
        }

        public TestType GetTestType()
        {
            var testTypeJsonStr = _datasetJson["TestType"].ToString();
            // Enum.Parse accepts a member name or numeric text and throws on any other text.
            return (TestType)Enum.Parse(typeof(TestType), testTypeJsonStr);
        }

        public double GetMinimumPortion()
        {
            return Convert.ToDouble(_datasetJson["MinimumPortion"]);
        }

        public string GetSkill()
        {
            var skill = _datasetJson["Skill"];
            return skill != null ? (string)_datasetJson["Skill"] : null;
        }

        public int GetUnitNumber()
        {
            var unitNumber = _datasetJson["UnitNumber"];
            // A null UnitNumber gives -1 instead of 0, so callers can tell it apart from a real
            // unit.
            return unitNumber != null ? Convert.ToInt32(unitNumber) : -1;
        }

        public List<TestQuestion> GetTestQuestions()
        {
            // Each element of the question array becomes one TestQuestion, in the same order. An
            // empty array gives an empty list.
            var testQuestionsJsonObject = _dynamicDataProvider.ToArrayOfDictionaries(_datasetJson["TestQuestions"]);
            if (testQuestionsJsonObject.Any())
            {
                var testQuestions = new List<TestQuestion>();
                foreach (var question in testQuestionsJsonObject)
                {
                    testQuestions.Add(GetTestQuestion(question));
                }
                return testQuestions;
            }
            else
            {
                return new List<TestQuestion>();
            }
        }

        private TestQuestion GetTestQuestion(Dictionary<string, Object> jsonQuestion)
        {
            var testQuestion = new TestQuestion();
            testQuestion.TestQuestionId = jsonQuestion["TestQuestionId"].ToString();
            testQuestion.Text = (string)jsonQuestion["Text"];
            testQuestion.MediaItems = GetMediaItems(jsonQuestion);
            testQuestion.TestQuestionTestOptions = GetOptions(jsonQuestion);
            // Layout and TestPassage are optional, and a null value leaves the property at its
            // default. The key itself must still be present, or the indexer throws.
            if (jsonQuestion["Layout"] != null)
            {
                testQuestion.Layout = jsonQuestion["Layout"].ToString();
            }
            if (jsonQuestion["TestPassage"] != null)
                testQuestion.TestPassage =
                    GetTestPassage(_dynamicDataProvider.ToDictionary(jsonQuestion["TestPassage"]));
            return testQuestion;
        }

        private TestPassage GetTestPassage(Dictionary<string, object> question)
        {
            // Returns null when the provider's conversion yields no dictionary.
            if (question == null) return null;
            return new TestPassage
            {
                PassageId = question["PassageId"].ToString(),
                Text = question["Text"] as string,
                MediaItems = GetMediaItems(question),
            };
        }

        private TestQuestionTestOption GetTestOption(Dictionary<string, object> option)
        {
            return new TestQuestionTestOption
            {
                Target = Convert.ToBoolean(option["Target"]),
                TestOptionId = option["TestOptionId"].ToString(),
                Text = option["Text"] as string,
                MediaItems = GetMediaItems(option),
            };
        }

        private List<TestQuestionTestOption> GetOptions(Dictionary<string, Object> jsonObject)
        {
            var testOptionsJsonArray = _dynamicDataProvider.ToArrayOfDictionaries(jsonObject["TestQuestionTestOptions"]);
            var testOptions = new List<TestQuestionTestOption>();
            foreach (var testOptionJsonObject in testOptionsJsonArray)
                testOptions.Add(GetTestOption(testOptionJsonObject));
            return testOptions;
        }

        private TestMedia GetTestMedia(Dictionary<string, Object> mediaItem)
        {
            var mediaType = mediaItem["MediaType"].ToString();

            //If mediaType is int (1,2,3,4...) represent, it as string (Image/Audio/...)
            short intMediaType;
            // Numeric media types are cast to the TestMediaType enum and replaced by its member
            // name, so numeric and named data come out the same way. Non-numeric text passes
            // through unchanged.
            if (Int16.TryParse(mediaType, out intMediaType))
            {
                var testMediaType = (Lanvania.Data.Static.TestMediaType) intMediaType;
                mediaType = testMediaType.ToString();
            }

            return new TestMedia
            {
                MediaName = mediaItem["MediaName"] as string,
                MediaType = mediaType
            };
        }

        private List<TestMedia> GetMediaItems(Dictionary<string, Object> jsonObject)
        {
            // Returns null rather than an empty list when MediaItems is empty, checked both as
            // plain objects and as dictionaries. Consumers of MediaItems must handle null.
            if (_dynamicDataProvider.ToObjectArray(jsonObject["MediaItems"]).Length == 0 ||
                _dynamicDataProvider.ToArrayOfDictionaries(jsonObject["MediaItems"]).Length == 0) return null;

            var mediaItemsJsonObject = _dynamicDataProvider.ToArrayOfDictionaries(jsonObject["MediaItems"]);
            var mediaItems = new List<TestMedia>();
            foreach (var mediaItem in mediaItemsJsonObject)
                mediaItems.Add(GetTestMedia(mediaItem));
            return mediaItems;
        }

        public Dictionary<string,int> GetProgressDict(int theDataset, string theUnit)
        {

            var returnDict = new Dictionary<string,int>();
            var form = _datasetJson["Form"].ToString();

            // Scans the twenty dataset numbers from theDataset-10 to theDataset+9, and skips
            // numbers for which the provider returns null. For example, 35 checks 25 through 44.
            for (int i = theDataset-10; i < theDataset+10; i++)
            {
                var curData = _dynamicDataProvider.Get<Dictionary<string, object>>(i.ToString());
                if (curData != null)
                {
                    // Keeps only datasets whose Form matches the current dataset's and whose
                    // UnitNumber text equals theUnit. Each match is recorded under its dataset
                    // number with its question count.
                    if (curData["Form"].ToString() == form && curData["UnitNumber"] != null && curData["UnitNumber"].ToString() == theUnit)
                    {
                        int numberOfQuestions = (_dynamicDataProvider.ToArrayOfDictionaries(curData["TestQuestions"])).Count();
                        returnDict.Add(i.ToString(), numberOfQuestions);
                    }
                }
            }

            // Adds up the question counts of matching datasets numbered below theDataset, which
            // are the questions that come before the current one.
            var orderdedList = returnDict.Select(x => x.Key).Where(key => int.Parse(key) < theDataset)
                                         .Select(key => returnDict[key]).ToList();

            // NumOfSeparators is the total question count minus one. For example, matches holding
            // 3, 4 and 5 questions give 11 separators, and if theDataset is the third of them, 7
            // answered questions.
            return new Dictionary<string, int>
                       {
                           {"NumOfSeparators", returnDict.Sum(x => x.Value) - 1},
                           {"NumOfAnsweredQuestions",orderdedList.Sum()}
                       };
        }
    }
}
