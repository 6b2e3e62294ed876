/*
 * Reads the word sets of a numbered dataset from a shared dynamic data provider and turns each
 * entry into a word-set object with spaces replaced by underscores. It also returns hard-coded
 * teleport point pairs and monster lists keyed by map number. The JSON constructor loads data into
 * the supplied provider, which GetDatasetData later reads through the same field. TeleportPair
 * simply holds two points.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.GoForTheGold
{
    public class GoForTheGoldDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;


        public GoForTheGoldDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Runs the other constructor first so the field is set before LoadJson is called on it.
        /// The passed provider itself receives the JSON, so other holders of it see the loaded data
        /// too.
        /// </summary>
        public GoForTheGoldDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public GoForTheGoldDatasetData GetDatasetData(int dataset)
        {
            var datasetjson = _dynamicDataProvider.GetDatasetJson(dataset);
            var gftgDataset = new GoForTheGoldDatasetData();
            gftgDataset.DS = dataset;

            // When this conversion returns null, the method returns null instead of a dataset with
            // only DS set, so callers must check for null.
            var wordSets = _dynamicDataProvider.ToArrayOfDictionaries(datasetjson["WordSets"]);
            if (wordSets == null)
                return null;

            foreach (var wordset in wordSets)
            {
                // Each entry must hold string values under T, D1 and D2. A casted null reaches
                // Replace and throws a NullReferenceException.
                gftgDataset.WordSets.Add(new GoForTheGoldWordSet(SubstituteUnderscoreForSpace((string) wordset["T"]),
                    SubstituteUnderscoreForSpace((string) wordset["D1"]),
                    SubstituteUnderscoreForSpace((string) wordset["D2"])));
            }

            return gftgDataset;
        }

        private string SubstituteUnderscoreForSpace(string word)
        {
            // Every space is replaced, not just the first: "gold bar  x" becomes "gold_bar__x".
            return word.Replace(" ", "_");
        }

        public List<TeleportPair> GetTeleportForMap(int map)
        {
            // Maps 8 and 9, and any number without a case, get null rather than an empty list.
            List<TeleportPair> teleportList = null;
            switch (map)
            {
                case 6:
                {
                    teleportList = new List<TeleportPair>
                    {
                        new TeleportPair(new Point(50, 52), new Point(750, 461)),
                    };
                    break;
                }
                case 10:
                {
                    teleportList = new List<TeleportPair>
                    {
                        new TeleportPair(new Point(52, 48), new Point(448, 351)),
                        new TeleportPair(new Point(703, 50), new Point(550, 141)),
                        new TeleportPair(new Point(46, 459), new Point(550, 466))
                    };
                    break;
                }
                case 13:
                {
                    teleportList = new List<TeleportPair>
                    {
                        new TeleportPair(new Point(38, 41), new Point(452, 463)),
                        new TeleportPair(new Point(762, 463), new Point(762, 40))
                    };
                    break;
                }
            }

            return teleportList;
        }

        // the current map numbers are 6, 8, 9, 10, 13.
        public int[] Maps = new[] {6, 8, 9, 10, 13};

        public List<MonsterName> GetMonstersForMap(int mapNumber)
        {
            switch (mapNumber)
            {
                case 6:
                    return new List<MonsterName>(new[] {MonsterName.greenMonster});
                case 8:
                    return new List<MonsterName>(new[] {MonsterName.mummy});
                case 9:
                    return new List<MonsterName>(new[] {MonsterName.redDevil});
                case 10:
                    return new List<MonsterName>(new[] {MonsterName.catapillar});
                case 13:
                    // Map 13 lists none alongside orangeThing. The default branch gives a one-item
                    // list holding none, so this method never returns an empty list or null.
                    return new List<MonsterName>(new[] {MonsterName.none, MonsterName.orangeThing});
                default:
                    return new List<MonsterName> {MonsterName.none};
            }
        }
    }


    /// <summary>
    /// Groups two points for GetTeleportForMap, which builds each pair from fixed coordinates.
    /// </summary>
    public struct TeleportPair
    {
        public Point Location1;
        public Point Location2;

        public TeleportPair(Point location1, Point location2)
        {
            Location1 = location1;
            Location2 = location2;
        }
    }
}
