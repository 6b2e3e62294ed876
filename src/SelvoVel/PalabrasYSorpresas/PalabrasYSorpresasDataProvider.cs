/*
 * Turns one dataset from an injected dynamic data provider into a PalabrasYSorpresasDatasetData
 * that holds the sentence, its audio and one PalabrasYSorpresasWordData for each entry of the
 * dataset's Words list. GetDatasetData reads each field by a fixed key. It passes the icon and
 * mask fields through RemoveEnding to drop a file extension, and the crayon name through Crayons
 * to normalize it. The JSON constructor loads data into the provider first, so GetDatasetData can
 * be called right after construction; the other constructor leaves loading to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.PalabrasYSorpresas
{
    public class PalabrasYSorpresasDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public PalabrasYSorpresasDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public PalabrasYSorpresasDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// dataset is one-based: dataset 1 reads element 0 of the provider's dataset objects.
        /// </summary>
        public PalabrasYSorpresasDatasetData GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetObjects()[dataset - 1];
            var data = new PalabrasYSorpresasDatasetData
            {
                DatasetNum = Convert.ToInt32(datasetData["DatasetNum"]),
                Sentence = Convert.ToString(datasetData["Sentence"]),
                SentenceAudio = Convert.ToString(datasetData["SentenceAudio"]),
                Words = new List<PalabrasYSorpresasWordData>(),
            };

            var wordData = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["Words"]).ToList();
            foreach (var w in wordData)
            {
                // Word fields are cast directly to string, unlike the dataset-level fields above,
                // which go through Convert.
                PalabrasYSorpresasWordData wd = new PalabrasYSorpresasWordData
                {
                    Word = (string)w["Word"],

                    Article = (string)w["Article"],
                    // jackboxicon
                    JackBoxIcon = RemoveEnding((string)w["JackBoxIcon"]),
                    // coloringicon
                    ColoringIcon = RemoveEnding((string)w["ColoringIcon"]),
                    // mask
                    Mask = RemoveEnding((string)w["Mask"]),
                    // wordaudio
                    WordAudio = (string)w["WordAudio"],
                    
                    // article audio
                    ArticleAudio = (string)w["ArticleAudio"],
                    
                    // crayon sutff
                    Crayon = Crayons((string)w["Crayon"]),
                    // colored icon
                    ColoredIcon = RemoveEnding((string)w["ColoredIcon"]),
                    // crayon audio
                    CrayonAudio = (string)w["CrayonAudio"],
                    // color instruct
                    ColorInstruct = (string)w["ColorInstruct"],
                };
                data.Words.Add(wd);
            }
            return data;
        }


        #region Helper Methods
        /// <summary>
        /// Drops the last four characters when the name contains ".png" or ".wav" anywhere, so
        /// "sol.png" becomes "sol"; a name with neither is returned unchanged.
        /// </summary>
        private string RemoveEnding(string word)
        {
            string cleanWord = word;
            if (cleanWord.Contains(".png") || cleanWord.Contains(".wav"))
            {
                cleanWord = cleanWord.Remove(cleanWord.Length - 4);
            }
            return cleanWord;
        }

        /// <summary>
        /// Removes every space and then maps "brown" to "tan", so "light blue" becomes "lightblue";
        /// the comparison is case-sensitive, so "Brown" is kept as it is.
        /// </summary>
        private string Crayons(string name)
        {
            if (name.Contains(" "))
            {
                name = name.Replace(" ", "");
            }
            if (name == "brown")
            {
                name = "tan";
            }
            return name;
        }
        #endregion
    }
}
