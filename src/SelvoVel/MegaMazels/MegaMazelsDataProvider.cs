using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.MegaMazels
{
    /// <summary>
    /// The words of a Mega Mazels dataset (keyed by the dataset's number, under "Words"), the
    /// names of the mazels and mega mazels that can be earned and their places on the shelf.
    /// Activities built on Mega Mazels override GetWordsForDataSet.
    /// </summary>
    public class MegaMazelsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public MegaMazelsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
            // One name for each of the mazels that make a mega mazel.
            MazelNames = Enumerable.Range(1, 22).Select(i => "mazel" + i).ToArray();
            MegaMazelNames = Enumerable.Range(1, 3).Select(i => "megamazel" + i).ToArray();
            // Two rows of eleven on the shelf, and the three mega mazels above them.
            NormalMazelPositions = Enumerable.Range(0, 22).Select(i => new Point(30 + (i % 11) * 68, i < 11 ? 380 : 470)).ToArray();
            MegaMazelPositions = new[] { new Point(150, 120), new Point(400, 120), new Point(650, 120) };
        }

        public MegaMazelsDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public string[] MazelNames { get; protected set; }

        public string[] MegaMazelNames { get; protected set; }

        public Point[] NormalMazelPositions { get; protected set; }

        public Point[] MegaMazelPositions { get; protected set; }

        /// <summary>
        /// The dataset's words in data order; Commercial is optional.
        /// </summary>
        public virtual MegaMazelsData[] GetWordsForDataSet(int dataSetNum)
        {
            var dataSet = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));
            var words = new List<MegaMazelsData>();
            foreach (var word in _dynamicDataProvider.ToArrayOfDictionaries(dataSet["Words"]))
            {
                object commercial;
                words.Add(new MegaMazelsData
                {
                    TargetWord = (string)word["TargetWord"],
                    Syllables = (string)word["Syllables"],
                    Distractor1 = (string)word["Distractor1"],
                    Distractor2 = (string)word["Distractor2"],
                    Distractor3 = word.ContainsKey("Distractor3") ? (string)word["Distractor3"] : null,
                    Commercial = word.TryGetValue("Commercial", out commercial) && commercial != null ? Convert.ToInt32(commercial) : (int?)null
                });
            }
            return words.ToArray();
        }
    }
}
