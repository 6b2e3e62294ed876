using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;

namespace SelvoVel.MakingMusic
{
    /// <summary>
    /// The letter sounds of a MakingMusic data set (DynamicData/MakingMusic.json): one question
    /// per sound, in order, each a list of items named by their Description: Target (the picture
    /// word that starts with the sound), TargetLetterToDisplay, TargetSound, Distractor1 and
    /// Distractor2 (two words that do not), ExampleIcon, ExampleForBubble (the word of the
    /// sound's video) and ChantName.
    /// </summary>
    public class MakingMusicDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public MakingMusicDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public int GetEntryCountForDataSet(int dataSet)
        {
            return Questions(dataSet).Length;
        }

        public string GetTarget(int dataSet, int index)
        {
            return Item(dataSet, index, "Target");
        }

        public string GetTargetLetterToDisplay(int dataSet, int index)
        {
            return Item(dataSet, index, "TargetLetterToDisplay");
        }

        public string GetTargetSound(int dataSet, int index)
        {
            return Item(dataSet, index, "TargetSound");
        }

        public string GetDistractor1IconFilename(int dataSet, int index)
        {
            return Item(dataSet, index, "Distractor1");
        }

        public string GetDistractor2IconFilename(int dataSet, int index)
        {
            return Item(dataSet, index, "Distractor2");
        }

        public string GetExampleIconFilename(int dataSet, int index)
        {
            return Item(dataSet, index, "ExampleIcon");
        }

        public string GetExampleForBubble(int dataSet, int index)
        {
            return Item(dataSet, index, "ExampleForBubble");
        }

        public string GetChantName(int dataSet, int index)
        {
            return Item(dataSet, index, "ChantName");
        }

        private Dictionary<string, object>[] Questions(int dataSet)
        {
            return _dynamicDataProvider.ToArrayOfDictionaries(_dynamicDataProvider.GetDatasetJson(dataSet)["QuestionInfos"]);
        }

        private string Item(int dataSet, int index, string description)
        {
            var items = _dynamicDataProvider.ToArrayOfDictionaries(Questions(dataSet)[index]["QuestionItems"]);
            return items.First(item => (string)item["Description"] == description)["Text"] as string;
        }
    }
}
