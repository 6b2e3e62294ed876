/*
 * Wraps a dynamic data provider and turns one numbered data set from its loaded JSON into
 * SpellBallData items. The JSON constructor loads data at once, while the other expects the
 * provider to hold data before GetWordsForDataSetJson is called.
 */
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System.Collections.Generic;
using System.Globalization;

namespace SelvoVel.SpellBall
{
    public class SpellBallDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        public Dictionary<string, object> ParsedObjects { get { return _dynamicDataProvider.ParsedObjects; } }

        public SpellBallDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public SpellBallDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public SpellBallData[] GetWordsForDataSetJson(int dataSetNum)
        {

            // The set number is formatted with the invariant culture, so 3 always gives the key
            // "3"; a missing key or missing "Words" entry throws from the dictionary lookup.
            Dictionary<string, object> rawData = _dynamicDataProvider.Get<Dictionary<string, object>>(
                dataSetNum.ToString(CultureInfo.InvariantCulture));
            return
                _dynamicDataProvider.ToArrayOfDictionaries(rawData["Words"])
                    .Select(
                        x => new SpellBallData
                        {
                            Word = (string)x["Word"],
                            Letters = (string)x["Letters"]
                        }).ToArray();
        }
    }
}
