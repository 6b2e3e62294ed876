using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ComicTalk
{
    /// <summary>
    /// Reads ComicTalk's scenes and, for every dataset, where its characters and prop stand.
    /// </summary>
    public class ComicTalkDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ComicTalkDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Each dataset's "PointLocations": the left character's x and y, the right character's,
        /// then the prop's.
        /// </summary>
        public Dictionary<int, double[]> SetUpPointLocations()
        {
            var locations = new Dictionary<int, double[]>();
            foreach (var dataset in _dynamicDataProvider.GetDatasetObjects())
            {
                locations[Convert.ToInt32(dataset["Dataset"])] = _dynamicDataProvider.GetFromJson<double[]>(dataset["PointLocations"]);
            }
            return locations;
        }

        public ComicTalkDataset GetDatasetData(int dataset)
        {
            return _dynamicDataProvider.GetFromJson<ComicTalkDataset>(_dynamicDataProvider.GetJson(_dynamicDataProvider.GetDatasetJson(dataset)));
        }
    }
}
