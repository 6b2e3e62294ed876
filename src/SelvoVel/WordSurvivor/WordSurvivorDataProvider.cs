/*
 * Turns dataset JSON held by an IDynamicDataProvider into WordSurvivorWordData objects. The
 * provider is either already loaded or is given JSON through the second constructor. GetQuestions
 * then asks it for one dataset and maps each entry of that dataset's "Questions" value to a new
 * object.
 */
namespace SelvoVel.WordSurvivor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QuaviTix.DynamicDataPOCOs;
    using ValneRex;
    using ValneRex.Framework;

    public class WordSurvivorDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WordSurvivorDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The call to the other constructor runs first, so _dynamicDataProvider is set before
        /// LoadJson is called on it.
        /// </summary>
        public WordSurvivorDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public List<WordSurvivorWordData> GetQuestions(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            // Each field is read from its key in the entry's dictionary. Convert.ToInt32 accepts
            // any convertible number or numeric string and turns null into 0. A direct string cast
            // instead fails on any non-string value.
            return
                _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Questions"]).ToList()
                    .Select(
                        wordDictionary =>
                        new WordSurvivorWordData
                        {
                            Dataset = Convert.ToInt32(wordDictionary["Dataset"]),
                            BookNumber = Convert.ToInt32(wordDictionary["BookNumber"]),
                            SkillName = (string)wordDictionary["SkillName"],
                            WordType = (string)wordDictionary["WordType"],
                            TargetWord = (string)wordDictionary["TargetWord"],
                            ItemNumber = Convert.ToInt32(wordDictionary["ItemNumber"]),
                            EnglishFilename = (string)wordDictionary["EnglishFilename"],
                            Distractor1 = (string)wordDictionary["Distractor1"],
                            Distractor1AudioFilename = (string)wordDictionary["Distractor1AudioFilename"],
                            Distractor2 = (string)wordDictionary["Distractor2"],
                            Distractor2AudioFilename = (string)wordDictionary["Distractor2AudioFilename"]
                        })
                    .ToList();
        }
    }
}
