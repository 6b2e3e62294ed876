/*
 * Reads one dataset from JSON held by an injected dynamic data provider and maps it into a typed
 * dataset object with a list of word entries. The JSON constructor loads the data into the
 * provider first, so GetDatasetData can be called right after it. The other constructor expects
 * the provider to already hold data. Each word dictionary is turned field by field into a word
 * record and appended in source order.
 */
using System;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using Lanvania.Framework;
using ValneRex.Framework;

namespace SelvoVel.CombinacionDeSilabasPractica
{
    public class CombinacionDeSilabasPracticaDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public CombinacionDeSilabasPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public CombinacionDeSilabasPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            this._dynamicDataProvider.LoadJson(json);
        }

        #region Public methods
        public CombinacionDeSilabasPracticaDatasetData GetDatasetData(int dataset)
        {
            // The dataset number is 1-based, so dataset 1 reads the first object the provider
            // returns.
            var dataDictionary = _dynamicDataProvider.GetDatasetObjects()[dataset - 1];

            CombinacionDeSilabasPracticaDatasetData combinacionDeSilabasPracticaDatasetData = new CombinacionDeSilabasPracticaDatasetData
            {
                DatasetNum = Convert.ToInt32(dataDictionary["DatasetNum"]),
                Words = new System.Collections.Generic.List<CombinacionDeSilabasPracticaWordData>()
            };

            // The "Words" entry becomes one dictionary per word, and the loop below keeps their
            // order.
            var datasets = _dynamicDataProvider.ToArrayOfDictionaries(dataDictionary["Words"]).ToList();

            foreach (var words in datasets)
            {
                // The string fields use direct casts, so a non-string value throws
                // InvalidCastException. Convert.ToInt32 turns a missing or null value into 0.
                var wordData = new CombinacionDeSilabasPracticaWordData
                {
                    SkillName = (string)words["SkillName"],
                    TargetWord = (string)words["TargetWord"],
                    NumOfSyllables = Convert.ToInt32(words["NumOfSyllables"]),
                    One = (string) words["One"],
                    Two = (string) words["Two"],
                    Three = (string) words["Three"],
                    Four = (string) words["Four"]
                };

                combinacionDeSilabasPracticaDatasetData.Words.Add(wordData);
            }

            return combinacionDeSilabasPracticaDatasetData;
        }
        #endregion
    }
}
