/*
 * Turns one dataset from a JSON-backed dynamic data provider into a typed record holding its
 * number, target letter, assessment words and words to record. The JSON constructor loads its text
 * into the provider before any GetDatasetData call reads it; the other constructor expects the
 * provider to be loaded already. Each dataset's "Words" and "WordsToRecord" entries are turned
 * into dictionaries and copied field by field, and spaces are stripped from WordWithoutTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Framework;

namespace SelvoVel.Grabasilabas
{
    public class GrabasilabasDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public GrabasilabasDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the first constructor so the provider is stored before LoadJson is called on
        /// it.
        /// </summary>
        public GrabasilabasDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public GrabasilabasDatasetData GetDatasetData(int dataset)
        {
            // Datasets are numbered from 1 in the call, so dataset 1 reads index 0; 0 or a number
            // past the count throws.
            var datasets = _dynamicDataProvider.GetDatasetObjects();
            var datasetData = datasets[dataset - 1];

            var retVal = new GrabasilabasDatasetData
            {
                DatasetNum = Convert.ToInt32(datasetData["DatasetNum"]),
                TargetLetter = Convert.ToString(datasetData["TargetLetter"]),
                Words = new List<GrabasilabasWordData>(),
                WordsToRecord = new List<GrabasilabasWordsToRecordData>(),
            };

            var assessmentWords = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["Words"]).ToList();

            foreach(var element in assessmentWords)
            {
                // The direct (string) casts throw if an entry holds a non-string value, unlike
                // Convert.ToString used for TargetLetter above.
                var word = new GrabasilabasWordData
                {
                    Word = (string)element["Word"],
                    WordWithoutTarget = RemoveSpaces((string)element["WordWithoutTarget"]),
                    CorrectSecondLetter = (string)element["CorrectSecondLetter"]
                };

                retVal.Words.Add(word);
            }

            // Words and WordsToRecord are read as separate lists, so their counts need not match.
            var wordsToRecord = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["WordsToRecord"]).ToList();

            foreach(var element in wordsToRecord)
            {
                var word = new GrabasilabasWordsToRecordData()
                {
                    Word = (string)element["Word"]
                };

                retVal.WordsToRecord.Add(word);
            }

            return retVal;
        }


        //we clean up the words by removing all spaces
        private string RemoveSpaces(string word)
        {
            // Only the ASCII space is removed; tabs and other whitespace are kept.
            word = word.Replace(" ", string.Empty);
            return word;
        }
    }
}
