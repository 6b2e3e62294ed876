/*
 * Turns one dataset's entries from JSON loaded into a dynamic data provider into a
 * PutItTogetherDatasetData object. The constructor that takes JSON loads it into the provider
 * first, so GetDatasetData can then read that dataset's dictionary and copy its Definition and
 * Type values.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using QuaviTix.DynamicDataPOCOs;


namespace SelvoVel.PutItTogether
{
    public class PutItTogetherDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        
        public PutItTogetherDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public PutItTogetherDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            :this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public PutItTogetherDatasetData GetDatasetData(int dataset)
        {
            Dictionary<string, object> dataFromLoadedJson = _dynamicDataProvider.GetDatasetJson(dataset);
            return new PutItTogetherDatasetData()
                                          {
                                              DatasetNumber = dataset,
                                              Definition = (string) dataFromLoadedJson["Definition"],
                                              Type = (string) dataFromLoadedJson["Type"]
                                          };
        }
    }
}
