/*
 * Reads one data set's words from the dynamic data provider and turns each one into a
 * MegaMazelsData row. It also carries fixed robot names and the skill name that serves as the
 * score key.
 */
namespace SelvoVel.MultiDecoder
{
    using System.Collections.Generic;
    using System.Globalization;
    using QuaviTix.DynamicDataPOCOs;
    using ValneRex.Framework;

    public class MultiDecoderDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public readonly string[] RobotNames = {"BOT_red1", "BOT_mint2", "BOT_smokey3", "BOT_orange4", "BOT_yellow5", "BOT_silver6", "BOT_army7", "BOT_maroon8"};
        public readonly string SkillName = "dividing_multisyllabic_words";

        public MultiDecoderDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        ///     Gets an array of data specific to the current data set.
        /// </summary>
        /// <param name="dataSetNum"> Current data set number </param>
        /// <returns> Array of data for the current dat set. </returns>
        public MegaMazelsData[] GetWordsForDataSet(int dataSetNum)
        {
            // The data set key is the number written as invariant text, so 3 becomes "3" whatever
            // the current culture is.
            var dataSet = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));

            var words = _dynamicDataProvider.ToArrayOfDictionaries(dataSet["Words"]);

            var megaMazelsData = new List<MegaMazelsData>();

            foreach (var word in words)
            {
                // Every word must carry all five fields, and a value that is not a string fails
                // the cast. Rows keep the source order, and an empty Words list gives an empty
                // array.
                var data = new MegaMazelsData
                {
                    TargetWord = (string)word["TargetWord"],
                    Syllables = (string)word["Syllables"],
                    Distractor1 = (string)word["Distractor1"],
                    Distractor2 = (string)word["Distractor2"],
                    Distractor3 = (string)word["Distractor3"]
                };
                megaMazelsData.Add(data);
            }

            return megaMazelsData.ToArray();
        }
    }
}
