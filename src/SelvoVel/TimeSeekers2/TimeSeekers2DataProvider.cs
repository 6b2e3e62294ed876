/*
 * Turns the raw dictionary for one dataset, obtained from a dynamic data provider, into a typed
 * TimeSeekers2DatasetData. The JSON-taking constructor loads the JSON into the provider first.
 * GetDatasetData then reads fields by key and converts the nested arrays into lists of
 * background-knowledge words, texts to animate, review items and table rows. Each of those lists
 * is null when its key holds null. String fields use "as String", so any non-string value becomes
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.TimeSeekers2 {
  public class TimeSeekers2DataProvider {
    private readonly IDynamicDataProvider _dynamicDataProvider;

    public TimeSeekers2DataProvider(IDynamicDataProvider dynamicDataProvider) {
      _dynamicDataProvider = dynamicDataProvider;
    }

    /// <summary>
    /// Chains to the provider-only constructor and then loads the JSON, so the provider holds data
    /// before GetDatasetData is called.
    /// </summary>
    public TimeSeekers2DataProvider(String json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider) {
      _dynamicDataProvider = dynamicDataProvider;
      _dynamicDataProvider.LoadJson(json);
    }

    public TimeSeekers2DatasetData GetDatasetData(Int32 dataset) {
      // Keys are read with the dictionary indexer, which throws KeyNotFoundException for any
      // absent key; LeoAnimSignText is the only field checked with ContainsKey.
      Dictionary<String, Object> datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

      List<TimeSeekers2BackgroundKnowledgeWord> backgroundKnowledgeWords = datasetJson["BackgroundKnowledgeWords"] != null
        ? _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["BackgroundKnowledgeWords"])
          .Select(backgroundKnowledgeWord => new TimeSeekers2BackgroundKnowledgeWord {
            Word = backgroundKnowledgeWord["Word"] as String, TextToHighlight = backgroundKnowledgeWord["TextToHighlight"] as String
          }).ToList()
        : null;

      List<String> textsToAnimate = datasetJson["TextToAnimate"] != null ?
        _dynamicDataProvider.ToStringArray(datasetJson["TextToAnimate"]).ToList() : null;

      List<TimeSeekers2ReviewItem> reviewItems = datasetJson["ReviewItems"] != null
        ? _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["ReviewItems"])
        .Select(reviewItem => new TimeSeekers2ReviewItem {
          ReviewText = reviewItem["ReviewText"] as String, TextToHighlight = reviewItem["TextToHighlight"] as String
        }).ToList() 
        : null;

      // Convert.ToInt32 turns a null RowNumber or TextInstance into 0 rather than failing.
      List<TimeSeekers2TableRow> table = datasetJson["Table"] != null 
        ? _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Table"])
        .Select(row => new TimeSeekers2TableRow {
          RowNumber = Convert.ToInt32(row["RowNumber"]),
          Column1Text = row["Column1Text"] as String,
          Column1TextToHighlight = row["Column1TextToHighlight"] as String,
          Column1Audio = row["Column1Audio"] as String,
          Column1Icon = row["Column1Icon"] as String,
          Column1TextInstance = Convert.ToInt32(row["Column1TextInstance"]),
          Column2Text = row["Column2Text"] as String,
          Column2TextToHighlight = row["Column2TextToHighlight"] as String,
          Column2Audio = row["Column2Audio"] as String,
          Column2Icon = row["Column2Icon"] as String,
          Column2TextInstance = Convert.ToInt32(row["Column2TextInstance"]),
        }).ToList()
        : null;

      // LeoAnimSignText falls back to EnglishTerm only when its key is absent; a key present with
      // null stays null. A null NumberOfWordsToAnimate or NumberOfReviewItemsToDisplay becomes 0.
      TimeSeekers2DatasetData datasetData = new TimeSeekers2DatasetData {
        Dataset = dataset,
        DatasetName = datasetJson["DatasetName"] as String,
        GradeLevel = datasetJson["GradeLevel"] as String,
        DatasetAbbreviation = datasetJson["DatasetAbbreviation"] as String,
        BackgroundKnowledgeNeeded = datasetJson["BackgroundKnowledgeNeeded"] as String,
        BackgroundKnowledgeWords = backgroundKnowledgeWords,
        TableType = datasetJson["TableType"] as String,
        Question = datasetJson["Question"] as String,
        QuestionTextToHighlight = datasetJson["QuestionTextToHighlight"] as String,
        CorrectAnswer = datasetJson["CorrectAnswer"] as String,
        Distractor1 = datasetJson["Distractor1"] as String,
        Distractor2 = datasetJson["Distractor2"] as String,
        EnglishTerm = datasetJson["EnglishTerm"] as String,
        LeoAnimSignText = datasetJson.ContainsKey("LeoAnimSignText") ? datasetJson["LeoAnimSignText"] as String : datasetJson["EnglishTerm"] as String,
        NumberOfWordsToAnimate = Convert.ToInt32(datasetJson["NumberOfWordsToAnimate"]),
        TextToAnimate = textsToAnimate,
        NumberOfReviewItemsToDisplay = Convert.ToInt32(datasetJson["NumberOfReviewItemsToDisplay"]),
        ReviewItems = reviewItems,
        Table = table
      };
      return datasetData;
    }
  }
}
