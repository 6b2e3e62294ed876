/*
 * Turns one numbered data set from a dynamic data provider, optionally filled from JSON at
 * construction, into an array of WordAlertData, each holding a word, its part of speech and its
 * definition.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.WordAlert
{
    public class WordAlertDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WordAlertDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public WordAlertDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public WordAlertData[] GetWordsForDataSetJson(int dataSetNum)
        {
            // The set is looked up by its number as invariant-culture text, so 12 becomes the key
            // "12".
            Dictionary<string, object> dataObject = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // A set without a "Words" key throws KeyNotFoundException, and each entry needs Word,
            // PartOfSpeech and Definition keys holding strings.
            WordAlertData[] wordDataArray = _dynamicDataProvider.ToArrayOfDictionaries(dataObject["Words"])
                .Select(x => new WordAlertData
                {
                    Word = (string)x["Word"],
                    PartOfSpeech = (string)x["PartOfSpeech"],
                    Definition = (string)x["Definition"]
                }).ToArray();

            return wordDataArray;
        }

    }
}
