using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ContractionCreation
{
    /// <summary>
    /// Reads the contractions of one dataset from the file's "TheContractions" list, in which each
    /// contraction names its dataset.
    /// </summary>
    public class ContractionCreationDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ContractionCreationDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public List<ContractPack> GetDatasetData(int dataset)
        {
            var data = new ContractionCreationDatasetData
            {
                TheContractions = _dynamicDataProvider.Get<List<ContractPack>>("TheContractions")
            };
            return data.TheContractions.Where(x => x.Dataset == dataset.ToString(CultureInfo.InvariantCulture)).ToList();
        }
    }
}
