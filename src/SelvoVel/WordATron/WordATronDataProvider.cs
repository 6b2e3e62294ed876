using ValneRex.Framework;

namespace SelvoVel.WordATron
{
    /// <summary>
    /// Reads a WordATron dataset: its "Words", one row of texts a word. The columns of a row are
    /// the word's number, then TargetType ("word" or "phrase"), TargetWord, TargetWordAudio,
    /// TargetWordTranslatedAudio, Definition, DefinitionAudio, DefinitionTranslatedAudio,
    /// DefinitionPicture, CorrectSentence, CorrectSentenceAudio, IncorrectSentence,
    /// IncorrectSentenceAudio, MatchingGamePromptAudio, and the four matching items (two correct,
    /// two distractors), each a text or illustration followed by its audio ("n/a" for an
    /// illustration).
    /// </summary>
    public class WordATronDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WordATronDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public string[][] GetWordATronDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            return _dynamicDataProvider.GetFromJson<string[][]>(datasetJson["Words"]);
        }
    }
}
