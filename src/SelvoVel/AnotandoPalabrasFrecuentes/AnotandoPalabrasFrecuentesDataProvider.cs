/*
 * Builds an AnotandoPalabrasFrecuentesDatasetData from the dataset dictionary. DatasetNum and
 * StickerBackground are copied directly, each DecodableBookData entry becomes a typed record, and
 * the SightWord list is copied with empty strings dropped. The activity reads both lists at the
 * same word position, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.AnotandoPalabrasFrecuentes
{
	public class AnotandoPalabrasFrecuentesDataProvider
	{
        private readonly IDynamicDataProvider _dynamicDataProvider;
        public AnotandoPalabrasFrecuentesDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public AnotandoPalabrasFrecuentesDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public AnotandoPalabrasFrecuentesDatasetData GetDatasetData(int dataset)
        {
            var datasetDictionary = _dynamicDataProvider.GetDatasetJson(dataset);
            var activityDataSet = new AnotandoPalabrasFrecuentesDatasetData()
            {
                DatasetNum = Convert.ToInt32(datasetDictionary["DatasetNum"]),
                DecodableBookData = new List<AnotandoPalabrasFrecuentesDecodableBookData>(),
                StickerBackground = Convert.ToString(datasetDictionary["StickerBackground"]),
                SightWord = new List<string>()
            };

            List<Dictionary<string, object>> decodableBookDataEntries = _dynamicDataProvider.ToArrayOfDictionaries(datasetDictionary["DecodableBookData"]).ToList();
            foreach (Dictionary<string, object> dataEntry in decodableBookDataEntries)
            {
                // Each field is read with a direct string cast. A null value stays null, but a
                // non-string value throws InvalidCastException.
                var decodableBookData = new AnotandoPalabrasFrecuentesDecodableBookData
                {
                    Picture = (string)dataEntry["Picture"],
                    ClozeSentence = (string)dataEntry["ClozeSentence"],
                    TargetWord = (string)dataEntry["TargetWord"],
                    Audio = (string)dataEntry["Audio"]
                };
                activityDataSet.DecodableBookData.Add(decodableBookData);
            }

            List<string> sightWordNames = _dynamicDataProvider.ToStringList(datasetDictionary["SightWord"]);
            foreach (string sightWord in sightWordNames)
            {
                // Only exact empty strings are skipped; whitespace-only words are kept. For
                // example, ["el", "", "la"] yields a two-word list.
                if (sightWord != "")
                {
                    activityDataSet.SightWord.Add(sightWord);
                }
            }

            return activityDataSet;
        }
	}
}
