/*
 * Reads numbered word sets from a dynamic data provider and turns each into an array of records,
 * each with a target word and three distractors. It also flags which set numbers are preposition
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.NameThatWord {
    public class NameThatWordDataProvider {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        public NameThatWordDataProvider(IDynamicDataProvider dynamicDataProvider) {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the provider at construction, so sets can be looked up without a
        /// separate load step.
        /// </summary>
        public NameThatWordDataProvider(String json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider) {
            _dynamicDataProvider.LoadJson(json);
        }

        public NameThatWordData[] GetWordsForDataSetJson(int dataSetNum) {
            // The set key is the number as invariant-culture text, so 12 becomes "12" on any
            // locale.
            var dataSet = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));
            // Each entry under "Words" needs string values for Target and all three distractors,
            // or its cast throws.
            return _dynamicDataProvider.ToArrayOfDictionaries(dataSet["Words"]).Select(
                x => new NameThatWordData {
                    Target = (string)x["Target"],
                    Distractor1 = (string)x["Distractor1"],
                    Distractor2 = (string)x["Distractor2"],
                    Distractor3 = (string)x["Distractor3"]
                }).ToArray();
        }

        public bool IsPrepositionDataSet(int dataset) {
            // Checks membership in a fixed list: 11 gives true, 12 gives false.
            return new[] { 3, 6, 9, 11, 14, 17, 20, 22, 25, 28, 31, 33 }.Contains(dataset);
        }
    }
}
