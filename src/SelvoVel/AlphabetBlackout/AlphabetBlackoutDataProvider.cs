/*
 * Builds a typed AlphabetBlackoutData record for one dataset from dynamic JSON held by an
 * IDynamicDataProvider, which the two-argument constructor loads first. GetDatasetData takes the
 * dataset number from its argument, converts ColorPattern, and passes the TargetAndDistractors
 * value to GetTargetData. GetTargetData maps each key to its list of strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.AlphabetBlackout
{
  public class AlphabetBlackoutDataProvider
  {
    private readonly IDynamicDataProvider _dynamicDataProvider;

    public AlphabetBlackoutDataProvider(IDynamicDataProvider dynamicDataProvider)
    {
      _dynamicDataProvider = dynamicDataProvider;
    }

    public AlphabetBlackoutDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
    {
      _dynamicDataProvider.LoadJson(json);
    }

    public AlphabetBlackoutData GetDatasetData(int dataset)
    {
      Dictionary<string, object> rawData = _dynamicDataProvider.GetDatasetJson(dataset);
      var ret = new AlphabetBlackoutData
      {
        Dataset = dataset,
        ColorPattern = Convert.ToInt32(rawData["ColorPattern"]),
        TargetAndDistractors = GetTargetData(rawData["TargetAndDistractors"])
      };

      return ret;
    }

    private Dictionary<string, List<string>> GetTargetData(object rawData)
    {
      // Each key is a target. Each value lists the letters whose tile images AlphabetBlackout
      // builds, so a target gets a tile only if it appears in some list.
      var targets = new Dictionary<string, List<string>>();
      foreach (KeyValuePair<string, object> pair in _dynamicDataProvider.ToDictionary(rawData))
      {
        // Dictionary.Add throws if a key repeats, so each target key must be unique.
        targets.Add(Convert.ToString(pair.Key), _dynamicDataProvider.ToStringArray(pair.Value).ToList());
      }
      return targets;
    }
  }
}
