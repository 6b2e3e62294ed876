using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SoundCheck
{
    /// <summary>
    /// Reads SoundPlay's words for one dataset: each dataset is stored under its number as text
    /// ("1"), with a "Words" list whose entries give their "NumberOfSounds".
    /// </summary>
    public class SoundCheckDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SoundCheckDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The words in file order; a missing dataset or "Words" entry throws.
        /// </summary>
        public SoundCheckData[] GetWordsForDataSet(int dataSetNum)
        {
            var dataSet = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));

            return _dynamicDataProvider.ToArrayOfDictionaries(dataSet["Words"])
                .Select(x => new SoundCheckData { NumberOfSounds = Convert.ToInt32(x["NumberOfSounds"]) })
                .ToArray();
        }
    }
}
