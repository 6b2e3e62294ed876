/*
 * Turns the dynamic provider's loaded data into typed dataset and word records. The JSON
 * constructor loads data into the provider at once, while the other constructor uses the provider
 * as it stands. GetDatasetData then reads the dataset objects and copies each word dictionary into
 * a record, field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.CuentaSilabas
{
   public class CuentasilabasDataProvider
   {
      private readonly IDynamicDataProvider _dynamicDataProvider;

      public CuentasilabasDataProvider(IDynamicDataProvider dynamicDataProvider)
      {
         _dynamicDataProvider = dynamicDataProvider;
      }

      /// <summary>
      /// Chains to the single-argument constructor so the provider field is set before LoadJson is
      /// called on it.
      /// </summary>
      public CuentasilabasDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
         : this(dynamicDataProvider)
      {
         _dynamicDataProvider.LoadJson(json);
      }

      /// <summary>
      /// The dataset number is one-based: dataset 1 reads the element at index 0.
      /// </summary>
      public CuentasilabasDatasetData GetDatasetData(int dataset)
      {
         var datasetObjects = _dynamicDataProvider.GetDatasetObjects();
         var datasetObject = datasetObjects[dataset - 1];

         var datasetData = new CuentasilabasDatasetData
         {
            DatasetNum = Convert.ToInt32(datasetObject["DatasetNum"]),
            Words = new List<CuentasilabasWordData>()
         };

         List<Dictionary<string, object>> wordDictionaries =
            _dynamicDataProvider.ToArrayOfDictionaries(datasetObject["Words"]).ToList();

         // Every word dictionary must contain each listed key, since a missing key fails the
         // dictionary indexer and a non-string value fails the cast. All five syllable text and
         // audio slots are copied whether or not the word uses them.
         foreach (var i in wordDictionaries)
         {
            var wordData = new CuentasilabasWordData
            {
               Word = (string) i["Word"],
               WordGraphic = RemoveEnding((string) i["WordGraphic"]),
               DifficultyLevel = Convert.ToInt32(i["DifficultyLevel"]),
               NumLightButtons = Convert.ToInt32(i["NumLightButtons"]),
               SyllableText1 = (string) i["SyllableText1"],
               SyllableAudio1 = (string) i["SyllableAudio1"],
               SyllableText2 = (string) i["SyllableText2"],
               SyllableAudio2 = (string) i["SyllableAudio2"],
               SyllableText3 = (string) i["SyllableText3"],
               SyllableAudio3 = (string) i["SyllableAudio3"],
               SyllableText4 = (string) i["SyllableText4"],
               SyllableAudio4 = (string) i["SyllableAudio4"],
               SyllableText5 = (string) i["SyllableText5"],
               SyllableAudio5 = (string) i["SyllableAudio5"]
            };

            datasetData.Words.Add(wordData);
         }

         return datasetData;
      }

      /// <summary>
      /// Strips the last four characters whenever .png appears anywhere in the name, so "perro.png"
      /// becomes "perro"; other names pass through unchanged.
      /// </summary>
      private string RemoveEnding(string word)
      {
         var resultString = word;
         if (resultString.Contains(".png"))
         {
            resultString = resultString.Remove(resultString.Length - 4);
         }

         return resultString;
      }
   }
}
