 /*
  * Reads one numbered dataset from the dynamic data provider and converts its dictionary into a
  * JuegoDePalabrasDatasetData, with one word entry per element of its Words array, kept in order.
  */
 using System.Collections.Generic;
 using System.Linq;
 using QuaviTix.DynamicDataPOCOs;
 using ValneRex.Framework;

namespace SelvoVel.JuegoDePalabras
{
    public class JuegoDePalabrasDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public JuegoDePalabrasDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the given JSON into the provider before any dataset is requested.
        /// </summary>
        public JuegoDePalabrasDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public JuegoDePalabrasDatasetData GetDatasetData(int dataset)
        {
            var dict = _dynamicDataProvider.GetDatasetJson(dataset);

            var datasetData = new JuegoDePalabrasDatasetData
            {
                DatasetNum = System.Convert.ToInt32(dict["DatasetNum"]),
                Words = new List<JuegoDePalabrasWordData>()
            };

            var wordsDictionaryList = _dynamicDataProvider.ToArrayOfDictionaries(dict["Words"]).ToList();

            foreach (var wordDictionary in wordsDictionaryList)
            {
                // Each entry needs string Word, Graphic and Audio values; a value of another type
                // makes the cast throw.
                var word = new JuegoDePalabrasWordData
                {
                    Word = (string) wordDictionary["Word"],
                    Graphic = (string) wordDictionary["Graphic"],
                    Audio = (string) wordDictionary["Audio"]
                };

                datasetData.Words.Add(word);
            }
                return datasetData;
        }

    }
}
