/*
 * Turns one dataset from the dynamic data provider into a typed SayWhatDatasetData object. The
 * JSON constructor first stores the provider and then has it load the given text, so
 * GetDatasetData can be called as soon as construction ends. GetDatasetData reads the dataset's
 * number, then walks its phrase array. For each phrase it copies the string fields and builds two
 * lists, correct phrases and distracters, from nested arrays, keeping their source order.
 */
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SayWhat
{
    public class SayWhatDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
    
        public SayWhatDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chaining to the other constructor assigns _dynamicDataProvider before the body runs, so
        /// LoadJson is called on the stored provider.
        /// </summary>
        public SayWhatDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public SayWhatDatasetData GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);
            var data = new SayWhatDatasetData();

            // Convert.ToInt32 takes any IConvertible value, so the number is read whatever numeric
            // type the provider boxed it as; a direct (int) cast would need a boxed int exactly.
            data.DatasetNum = System.Convert.ToInt32( datasetData["DatasetNum"]);
            data.Phrases = new System.Collections.Generic.List<SayWhatPhraseData>();

            var phrases = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["Phrases"]).ToList(); 
            
            foreach (var phrase in phrases)
            {
                var phraseData = new SayWhatPhraseData(); 
                phraseData.PhraseNum = System.Convert.ToInt32(phrase["PhraseNum"]);
                // An explicit cast from object to string throws InvalidCastException if the value
                // is not a string, while a null value stays null.
                phraseData.PhraseStillShot = (string)phrase["PhraseStillShot"];
                phraseData.TargetPhraseVideoName = (string)phrase["TargetPhraseVideoName"];
                phraseData.MissingPhraseVideoName = (string)phrase["MissingPhraseVideoName"];

                phraseData.CorrectPhrase = new System.Collections.Generic.List<SayWhatPhrase>();

                // Each entry becomes a SayWhatPhrase with its audio name and display name; the
                // distracter loop below builds the same shape from the "DistracterPhrases" array.
                var correctPhrases = _dynamicDataProvider.ToArrayOfDictionaries(phrase["CorrectPhrase"]).ToList();

                foreach (var correctPhrase in correctPhrases)
                {
                    var correctDict = correctPhrase;

                    var correctWord = new SayWhatPhrase();

                    correctWord.PhraseAudioName = (string) correctDict["PhraseAudioName"];
                    correctWord.PhraseName = (string)correctDict["PhraseName"];

                    phraseData.CorrectPhrase.Add(correctWord); 
                }

                phraseData.DistracterPhrases = new System.Collections.Generic.List<SayWhatPhrase>(); 

                var distracterPhrases = _dynamicDataProvider.ToArrayOfDictionaries(phrase["DistracterPhrases"]).ToList();
                
                foreach (var distracterPhrase in distracterPhrases)
                {
                    var distracterDict = distracterPhrase;

                    var distracterWord = new SayWhatPhrase();

                    distracterWord.PhraseAudioName = (string)distracterDict["PhraseAudioName"];
                    distracterWord.PhraseName = (string)distracterDict["PhraseName"];

                    phraseData.DistracterPhrases.Add(distracterWord); 
                }

                data.Phrases.Add(phraseData); 
            }
            
            return data; 
        }
    }
}
