/*
 * Turns one dataset of dynamic JSON data into a typed AlphabetActionData record. The provider
 * wraps an IDynamicDataProvider, and the two-argument constructor loads JSON into it first.
 * GetDatasetData reads the dataset's dictionary and converts each scalar field with Convert. It
 * hands the TargetWords value to GetTargetWords, which walks it as a sequence of dictionaries and
 * builds one AA_TargetData per entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.AlphabetAction
{
  public class AlphabetActionDataProvider
  {
    private readonly IDynamicDataProvider _dynamicDataProvider;

    public AlphabetActionDataProvider(IDynamicDataProvider dynamicDataProvider)
    {
      _dynamicDataProvider = dynamicDataProvider;
    }

    public AlphabetActionDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
    {
      _dynamicDataProvider.LoadJson(json);
    }

    public AlphabetActionData GetDatasetData(int dataset)
    {
      // Indexing this Dictionary with a key the dataset lacks throws KeyNotFoundException, so
      // every field read below must be present.
      Dictionary<string, object> rawData = _dynamicDataProvider.GetDatasetJson(dataset);
      var ret = new AlphabetActionData
      {
        Dataset = Convert.ToInt32(rawData["Dataset"]),
        IntroWord = Convert.ToString(rawData["IntroWord"]),
        TargetWords = GetTargetWords(rawData["TargetWords"]),
        UpperX = Convert.ToInt32(rawData["UpperX"]),
        UpperY = Convert.ToInt32(rawData["UpperY"]),
        LowerX = Convert.ToInt32(rawData["LowerX"]),
        LowerY = Convert.ToInt32(rawData["LowerY"])
      };
      return ret;
    }

    private List<AA_TargetData> GetTargetWords(object targets)
    {
      var target = new List<AA_TargetData>();
      // Each element must be an IDictionary holding TargetLetter and TargetWord; an empty sequence
      // yields an empty list.
      foreach (IDictionary targetDic in _dynamicDataProvider.ToEnumberableOfDictionaries(targets))
      {
        target.Add(new AA_TargetData
        {
          TargetLetter = Convert.ToString(targetDic["TargetLetter"]),
          TargetWord = Convert.ToString(targetDic["TargetWord"])
        });
      }
      return target;
    }
  }
}
