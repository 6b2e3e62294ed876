/*
 * Reads one dataset's JSON through the dynamic data provider and maps it into a
 * LetrasYColoresDatasetData. The JSON-string constructor loads its JSON into the provider first.
 * GetDatasetData converts DatasetNum to an int and turns Letters into dictionaries. It then copies
 * each entry's Letter, Graphic and Audio strings, keeping their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.LetrasYColores {
  public class LetrasYColoresDataProvider {

    private readonly IDynamicDataProvider _dynamicDataProvider;

    public LetrasYColoresDataProvider(IDynamicDataProvider dynamicDataProvider) {
      _dynamicDataProvider = dynamicDataProvider;
    }

    public LetrasYColoresDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
      : this(dynamicDataProvider) {
      // This runs after the chained constructor has stored the provider, so _dynamicDataProvider
      // is already set.
      _dynamicDataProvider.LoadJson(json);
    }

    public LetrasYColoresDatasetData GetDatasetData(int dataset) {
      var ret = _dynamicDataProvider.GetDatasetJson(dataset);
      // Convert.ToInt32 accepts a number or a numeric string, and a null DatasetNum becomes 0.
      var data = new LetrasYColoresDatasetData { DatasetNum = Convert.ToInt32(ret["DatasetNum"]), Letters = new List<LetrasYColoresLetterData>() };
      var currentIllustrations = _dynamicDataProvider.ToArrayOfDictionaries(ret["Letters"]).ToList();
      
      foreach (var oneIllust in currentIllustrations) {
        // Each cast to string throws if the JSON value is not a string, while a null value stays
        // null.
        var illustrationData = new LetrasYColoresLetterData {
          Letter = (string) oneIllust["Letter"], Graphic = (string) oneIllust["Graphic"], Audio = (string) oneIllust["Audio"]
        };
        data.Letters.Add(illustrationData);
      }

      return data;
    }
  }
}
