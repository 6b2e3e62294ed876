/*
 * Looks up a numbered data set in a dynamic data store, which can first be loaded from JSON, and
 * turns its word entries into SpellBallData objects.
 */
using System.Globalization;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.SpellBallShowdown
{
	public class SpellBallShowdownDataProvider
	{
	    readonly IDynamicDataProvider _dynamicDataProvider;

	    public SpellBallShowdownDataProvider(IDynamicDataProvider dynamicDataProvider)
	    {
	        _dynamicDataProvider = dynamicDataProvider;
	    }

		public SpellBallShowdownDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			// The chained constructor stores the provider first, so the field is set before the
			// JSON is loaded into it.
			_dynamicDataProvider.LoadJson(json);
		}

	    public SpellBallData[] GetWordsForDataSetJson(int dataSetNum)
        {
            // The invariant culture keeps the key as plain digits whatever the thread culture is,
            // so 3 becomes "3".
            var parent = _dynamicDataProvider.Get<Dictionary<string, dynamic>>(dataSetNum.ToString(CultureInfo.InvariantCulture));

            Dictionary<string, dynamic>[] data = _dynamicDataProvider.ToArrayOfDictionaries(parent["Words"]);

            // Each entry must hold both "Word" and "Letters", because the Dictionary indexer
            // throws KeyNotFoundException for a missing key.
            return data.Select(x => new SpellBallData
            {
                Word = x["Word"],
                Letters = x["Letters"],
            }).ToArray();
        }
	}
}
