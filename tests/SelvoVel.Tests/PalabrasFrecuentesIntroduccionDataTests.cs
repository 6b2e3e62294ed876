using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// PalabrasFrecuentesIntroduccion's data (Resources/DynamicData/PalabrasFrecuentesIntroduccion.json).
    /// </summary>
    public class PalabrasFrecuentesIntroduccionDataTests
    {
        /// <summary>
        /// A data set holds three words (the activity makes three sentence audios, three end places
        /// and a progress of "1 2 3"), and each word (item type 0) stands in its sentence (type 4)
        /// written as it is: its test finds the word in the sentence by its exact text ("La casa es
        /// roja." hid "la").
        /// </summary>
        [Fact]
        public void EachDataSetHoldsThreeWordsInTheirSentencesAsWritten()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory).Parent.Parent.Parent.Parent.FullName;
            var data = JObject.Parse(File.ReadAllText(Path.Combine(root, "Resources", "DynamicData", "PalabrasFrecuentesIntroduccion.json")));

            Assert.All(data["Datasets"], dataset => Assert.Equal(3, dataset["QuestionInfos"].Count()));
            foreach (var question in data["Datasets"].SelectMany(dataset => dataset["QuestionInfos"]))
            {
                var items = question["QuestionItems"];
                var word = (string)items.First(item => (int)item["QuestionItemType"] == 0)["Text"];
                var sentence = (string)items.First(item => (int)item["QuestionItemType"] == 4)["Text"];

                Assert.Contains(word, sentence.Split(' ', '.', ','));
            }
        }
    }
}
