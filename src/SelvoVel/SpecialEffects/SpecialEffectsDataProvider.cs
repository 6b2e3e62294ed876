/*
 * Reads one numbered dataset from the dynamic data provider into a SpecialEffectsDataset: its
 * number plus a list of entries, each a string key with a list of string values. The JSON
 * constructor loads its text into the provider before GetDatasetData reads from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SpecialEffects
{
    public class SpecialEffectsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SpecialEffectsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }
        public SpecialEffectsDataProvider(string json, IDynamicDataProvider dynamicDataProvider):this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public SpecialEffectsDataset GetDatasetData(int datasetNumber)
        {
            // The dataset node must hold "DatasetNumber" and "Data"; Convert.ToInt32 throws if the
            // number is a string that is not numeric.
            var json = _dynamicDataProvider.GetDatasetJson(datasetNumber);
            var dataset = new SpecialEffectsDataset();
            dataset.DatasetNumber = Convert.ToInt32(json["DatasetNumber"]);
            dataset.Data = new List<SpecialEffectsDatum>();
            var dataList = _dynamicDataProvider.ToArrayOfDictionaries(json["Data"]).ToList();
            // Entries are added in source order, and the string cast on "Key" throws if the value
            // is not a string.
            foreach (var data in dataList)
            {
                SpecialEffectsDatum datum = new SpecialEffectsDatum();
                datum.Key = (string)data["Key"];
                datum.Value = _dynamicDataProvider.ToStringList(data["Value"]);
                dataset.Data.Add(datum);
            }

            return dataset;
        }
    }
}
