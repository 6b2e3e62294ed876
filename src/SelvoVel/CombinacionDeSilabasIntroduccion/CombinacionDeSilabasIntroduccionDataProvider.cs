using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.CombinacionDeSilabasIntroduccion
{
    /// <summary>
    /// Reads a dataset's words to join into a train: each word's text, picture, and its parts
    /// (syllables, or for the sounds activity its four sounds) with their elongated audio, under
    /// the keys of CombinacionDeSilabasIntroduccionWordData.
    /// </summary>
    public class CombinacionDeSilabasIntroduccionDataProvider
    {
        /// <summary>
        /// A word of the sounds activity is always split into four sounds (four cars).
        /// </summary>
        private const int NumSounds = 4;

        private readonly IDynamicDataProvider _dynamicDataProvider;

        public CombinacionDeSilabasIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public CombinacionDeSilabasIntroduccionDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetData = new CombinacionDeSilabasIntroduccionDatasetData
            {
                DatasetNum = Convert.ToInt32(datasetJson["Dataset"]),
                Words = new List<CombinacionDeSilabasIntroduccionWordData>()
            };

            foreach (var word in _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Words"]))
            {
                datasetData.Words.Add(_dynamicDataProvider.GetFromJson<CombinacionDeSilabasIntroduccionWordData>(_dynamicDataProvider.GetJson(word)));
            }

            return datasetData;
        }

        /// <summary>
        /// The words of the sounds activity, each in its four sounds.
        /// </summary>
        public CombinacionDeSilabasIntroduccionDatasetData GetSonidosDatasetData(int dataset)
        {
            var datasetData = GetDatasetData(dataset);
            foreach (var word in datasetData.Words)
            {
                word.NumSyllables = NumSounds;
            }

            return datasetData;
        }
    }
}
