/*
 * Builds a fixed one-word dataset, the word "cuna" split into the four sounds "c", "u", "n", "a".
 * The result has the same shape as the syllable practice data, so the phoneme activity can use it
 * unchanged. GetDatasetData returns the same content on every call, whatever dataset number is
 * passed.
 */
using QuaviTix.DynamicDataPOCOs;
using Lanvania.Framework;
using ValneRex.Framework;

namespace SelvoVel.CombinacionDeSonidosPractica
{
    public class CombinacionDeSonidosPracticaDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public CombinacionDeSonidosPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public CombinacionDeSonidosPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            this._dynamicDataProvider.LoadJson(json);
        }

        #region Public methods
        public CombinacionDeSilabasPracticaDatasetData GetDatasetData(int dataset)
        {
            // DatasetNum is always 1, whatever the dataset argument is.
            var combinacionDeSilabasPracticaDatasetData = new CombinacionDeSilabasPracticaDatasetData
            {
                DatasetNum = 1, Words = new System.Collections.Generic.List<CombinacionDeSilabasPracticaWordData>()
            };

            // NumOfSyllables is 4, one for each of the single-letter pieces One through Four.
            // SkillName is left unset, so it stays null.
            var wordData = new CombinacionDeSilabasPracticaWordData
            {
                TargetWord = "cuna",
                NumOfSyllables = 4,
                One = "c",
                Two = "u",
                Three = "n",
                Four = "a"
            };

            combinacionDeSilabasPracticaDatasetData.Words.Add(wordData);

            return combinacionDeSilabasPracticaDatasetData;
        }
        #endregion
    }
}
