using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.FigurativeFinds
{
    /// <summary>
    /// Reads the passages of one dataset from the file's "ThePassages" list, in which each passage
    /// names its dataset. In a passage the first of the Choices is the figurative sentence and the
    /// first of the Meanings is what it means.
    /// </summary>
    public class FigurativeFindsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public FigurativeFindsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public FigurativeFindsDatasetData GetDatasetData(int dataset)
        {
            var passages = _dynamicDataProvider.Get<List<FigurativePassage>>("ThePassages");
            return new FigurativeFindsDatasetData
            {
                ThePassages = passages.Where(x => x.Dataset == dataset.ToString(CultureInfo.InvariantCulture)).ToList()
            };
        }
    }
}
