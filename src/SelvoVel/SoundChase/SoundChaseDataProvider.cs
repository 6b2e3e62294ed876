/*
 * Reads word entries for a numbered data set from a dynamic data store and turns them into
 * question objects. GetWordsForDataSet maps each entry of the set's "Words" list to
 * SoundChaseData. GetQuestionData and GetModelingData both call it and split the entries on the
 * IsModel flag. The json constructor loads data into the provider before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SoundChase
{
    public class SoundChaseDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SoundChaseDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first, so the provider is stored before the json is
        /// loaded into it.
        /// </summary>
        public SoundChaseDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public IEnumerable<SoundChaseData> GetWordsForDataSet(int dataSetNum)
        {
            // The set is looked up by its number as a string in invariant culture, so set 3 is
            // always key "3" whatever the thread culture.
            var dataSet = _dynamicDataProvider.Get<Dictionary<string, Object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));

            // ToArray runs the mapping once here instead of on every enumeration by the callers.
            return _dynamicDataProvider.ToArrayOfDictionaries(dataSet["Words"]).Select(
                x =>
                    new SoundChaseData()
                    {
                        IsModel = Convert.ToBoolean(x["IsModel"]),
                        Word = (string) x["Word"],
                        Sounds = _dynamicDataProvider.ToStringArray(x["Sounds"]),
                        SoundAudioNames = _dynamicDataProvider.ToStringArray(x["SoundAudioNames"]),
                       

                    }).ToArray();
        }

         

        /// <summary>
        /// Returns all questions from the given data set
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="dataset"></param>
        /// <returns></returns>
        public List<SoundChaseQuestionData> GetQuestionData(Activity activity, int dataset)
        {
            // The index counts only non-model entries, so entries [model, A, B] give A question 0
            // and B question 1.
            return GetWordsForDataSet(dataset)
                .Where(x => !x.IsModel)
                .Select((x, index) => new SoundChaseQuestionData(index, 
                    x.Word, 
                    x.Sounds.Length, 
                    x.Sounds.ToList(),
                    x.SoundAudioNames.ToList(),
                    activity)).ToList();

        }

        /// <summary>
        /// Returns the model question from the given data set.
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="dataset"></param>
        /// <returns></returns>
        public SoundChaseQuestionData GetModelingData(Activity activity, int dataset)
        {
            // Single throws unless exactly one entry in the set has IsModel true, and that entry
            // always gets index 0.
            return GetWordsForDataSet(dataset).Where(x => x.IsModel).Select((x, index) => new SoundChaseQuestionData(index, x.Word, x.Sounds.Length,
                x.Sounds.ToList(),
                    x.SoundAudioNames.ToList(),
                    activity)).Single();
        }
    }
}
