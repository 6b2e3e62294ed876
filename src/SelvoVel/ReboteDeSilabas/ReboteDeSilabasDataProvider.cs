/*
 * Turns one numbered dataset from the injected dynamic data provider into a typed object: a
 * dataset number, a target letter and a list of words, each with a target word, vowel and
 * syllable. It also supplies fixed screen positions for the prize boxes, chosen by dataset. The
 * JSON constructor calls LoadJson on the provider before any lookup, so every later call reads
 * from that shared provider.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ReboteDeSilabas
{
    public class ReboteDeSilabasDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ReboteDeSilabasDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the one-argument constructor first, so the field is set before LoadJson is
        /// called on it.
        /// </summary>
        public ReboteDeSilabasDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public ReboteDeSilabasDatasetData GetDatasetData(int dataset)
        {
            var data = _dynamicDataProvider.GetDatasetJson(dataset);
            // Convert.ToInt32 accepts a number or numeric text for DatasetNum, while each (string)
            // cast throws if its entry holds a non-string value.
            var datasetData = new ReboteDeSilabasDatasetData
            {
                DatasetNum = Convert.ToInt32(data["DatasetNum"]),
                TargetLetter = (string) data["TargetLetter"],
                Words = new List<ReboteDeSilabasWordData>()
            };
            var words = _dynamicDataProvider.ToArrayOfDictionaries(data["Words"]);
            // Words keep the order the array yields them in; an empty array leaves Words as an
            // empty list rather than null.
            foreach (var word in words)
            {
                datasetData.Words.Add(new ReboteDeSilabasWordData
                {
                    TargetWord = (string) word["TargetWord"],
                    Vowel = (string) word["Vowel"],
                    Syllable = (string) word["Syllable"]
                });
            }


            return datasetData;
        }


        public Point[] GetPrizeBoxLocations(int dataset)
        {
            // Datasets 10 and 11 get three boxes: one top box at x 286 over two bottom ones at 159
            // and 413. Every other dataset gets five: three bottom boxes at 32, 286 and 540 (254
            // apart), with the two top boxes at 159 and 413, midway between them.
            switch (dataset)
            {
                case 10:
                case 11:
                    return new[]
                    {
                        new Point(286, 5),
                        new Point(159, 255),
                        new Point(413, 255)
                    };
                default:
                    return new[]
                    {
                        new Point(159, 5),
                        new Point(413, 5),
                        new Point(32, 255),
                        new Point(286, 255),
                        new Point(540, 255)
                    };
            }
        }
    }
}
