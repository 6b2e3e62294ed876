/*
 * Reads a numbered dataset's word list from the dynamic data provider and turns each word into
 * SoundStretch data or questions. The JSON constructor loads its text into the provider before any
 * lookup, and GetQuestionsForDataSet builds on the word list that GetWordsForDataSet returns.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SoundStretch
{
    public class SoundStretchDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SoundStretchDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }
        /// <summary>
        /// Chains to the other constructor first, so the field is set before LoadJson is called on
        /// it.
        /// </summary>
        public SoundStretchDataProvider(string json, IDynamicDataProvider dynamicDataProvider) :this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public IEnumerable<SoundStretchData> GetWordsForDataSet(int dataSetNum)
        {
            // The dataset is found by its number as an invariant-culture string, so 3 looks up
            // "3"; the node needs a "Words" entry, and each word entry needs a string "Word".
            var node = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));
            var arr = _dynamicDataProvider.ToArrayOfDictionaries(node["Words"]);
            // ToArray runs the projection immediately rather than on each enumeration.
            return arr.Select(x => new SoundStretchData
            {
                Word = (string)x["Word"]
            }).ToArray();
        }

        public List<SoundStretchQuestion> GetQuestionsForDataSet(Activity activity, int dataset)
        {
            return (GetWordsForDataSet(dataset).Select(x => new SoundStretchQuestion(activity, x.Word))).ToList();
        }
    }

}
