/*
 * Supplies Canciones with per-dataset configuration: the option names and audio names read from
 * dynamic JSON data, whether an "or" instruction exists, and the screen positions of the pictures.
 * GetDatasetData turns one dataset's JSON into a CancionesDatasetData with its options in source
 * order. HasOrInstruction and OptionPoints are fixed tables keyed only by the dataset number and
 * read no data.
 */
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.Canciones
{
    public class CancionesDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// All lookups go through the injected provider.
        /// </summary>
        public CancionesDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the provider before any lookup, so later GetDatasetData calls read
        /// from it.
        /// </summary>
        public CancionesDataProvider (string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public CancionesDatasetData GetDatasetData(int dataset)
        {
            var json = _dynamicDataProvider.GetDatasetJson(dataset);

            // Convert.ToInt32 on a null value gives 0; the string cast leaves a missing
            // SkillToScore as null instead of failing.
            var datasetData = new CancionesDatasetData()
            {
                DatasetNum = System.Convert.ToInt32(json["DatasetNum"]),
                SkillToScore = (string)json["SkillToScore"],
                Options = new List<CancionesOptionData>()
            };

            // The option order in the JSON becomes the option index used everywhere in Canciones,
            // including the match with OptionPoints.
            var options = _dynamicDataProvider.ToArrayOfDictionaries(json["Options"]).ToList();
            foreach (Dictionary<string, object> optionJson in options)
            {
                var optionData = new CancionesOptionData()
                {
                    OptionText = (string)optionJson["OptionText"],
                    OptionAudio = (string)optionJson["OptionAudio"],
                };

                datasetData.Options.Add(optionData);
            }
            return datasetData;
        }
    
        public bool HasOrInstruction(int dataset)
        {
            // Only datasets 1, 2, 11, 12 and 19 lack the "or" prompt; any other number, including
            // unknown ones, reports true.
            switch (dataset)
            {
                case 1:
                case 2:
                case 11:
                case 12:
                case 19:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns picture positions in option order: entry i positions option i. The point counts
        /// are 3, 3, 5, 5 and 5 for datasets 1 to 5, then 27 for 6, 30 for 8, 7 for 9, 12 for 10, 4
        /// for 11, 3 for 12, 5 for 19 and 7 for 20.
        /// </summary>
        public Point[] OptionPoints(int dataset)
        {
            switch (dataset)
            {
                case 1:
                    return new[] { new Point(105, 112), new Point(105, 230), new Point(105, 350) };
                case 2:
                    return new[] { new Point(75, 45), new Point(425, 45), new Point(250, 300) };
                case 3:
                    return new[] { new Point(100, 40), new Point(425, 45), new Point(265, 230),
                        new Point(30, 360), new Point(500, 360), };
                case 4:
                    return new[] { new Point(160, 75), new Point(400, 75), new Point(600, 75),
                        new Point(200, 375), new Point(475, 375), };
                case 5:
                    return new[]{ new Point(75, 200), new Point(225, 200), new Point(375, 165), new Point(450, 200), new Point(600, 200)};
                case 6:
                    return new Point[] { 
                        new Point(90, 50),
                        new Point(200, 50),
                        new Point(280, 50),
                        new Point(370, 50),  
                        new Point(470, 50),
                        new Point(555, 50),
                        new Point(630, 50),
                        new Point(100, 190),
                        new Point(200, 190),
                        new Point(250, 190), 
                        new Point(340, 190),  
                        new Point(430, 190),
                        new Point(500, 190),
                        new Point(630, 190),
                        new Point(60, 305),
                        new Point(162, 320),
                        new Point(275, 320),  
                        new Point(360, 320),  
                        new Point(480, 320),
                        new Point(575, 320),
                        new Point(660, 320),
                        new Point(110, 465),
                        new Point(200, 465),
                        new Point(300, 465),  
                        new Point(420, 465),
                        new Point(520, 465), 
                        new Point(620, 465) };
                        
                // The last three entries are appended after the four rows and fill gaps between
                // them; index 7 is (175, 180), the option that Canciones plays without a repeat.
                case 8:
                    return new Point[] {
                        new Point (90, 100), 
                        new Point (165, 75),
                        new Point (240, 100),
                        new Point (420, 80),
                        new Point (500, 100),  
                        new Point (575, 80),  
                        new Point (645, 100),
                        new Point (175, 180),
                        new Point (245, 190),
                        new Point (275, 190),  
                        new Point (340, 180),  
                        new Point (415, 180),
                        new Point (540, 200),
                        new Point (135, 310),
                        new Point (210, 290),
                        new Point (285, 310),
                        new Point (365, 310),  
                        new Point (435, 310),  
                        new Point (520, 310),
                        new Point (110, 420),
                        new Point (175, 410),
                        new Point (250, 420),
                        new Point (320, 420),  
                        new Point (395, 420),  
                        new Point (485, 420),
                        new Point (555, 420),
                        new Point (625, 420),
                        new Point (305, 70),
                        new Point (465, 180),  
                        new Point (590, 310)};
                case 9:
                    return new Point[] { new Point(160, 75), new Point(435, 75), new Point(80, 225), 
                        new Point(310, 225), new Point(540, 225), new Point(175, 375), new Point(430, 375) };
                    
                case 10:
                    // A regular grid of four rows and three columns.
                    return new[] { new Point(50, 50), new Point(286, 50), new Point(525, 50),
                                    new Point(50, 180), new Point(286, 180), new Point(525, 180),
                                    new Point(50, 310), new Point(286, 310), new Point(525, 310),
                                    new Point(50, 440), new Point(286, 440), new Point(525, 440),
                                  };
                                
                case 11:
                    return new[] { new Point(115, 365), new Point(485, 359), new Point(577, 75), new Point(217, 66), };    
                    
                case 12:
                    return new[] { new Point(105, 330), new Point(503, 330), new Point(280, 53) };             

                case 19:
                    // Half-pixel coordinates show that Point takes non-integer values here.
                    return new[] { new Point(148, 316), new Point(511.5, 57), new Point(78, 66), 
                        new Point(326, 41), new Point(442.5, 305.5) }; 
                        
                case 20:
                    return new[] { new Point(86, 107), new Point(258, 58), new Point(441, 107), 
                                  new Point(629, 94), 
                                  new Point(65, 348), new Point(302, 309), new Point(555, 351)}; 
                default:
                    // Any unlisted dataset gets a single point at the origin, which is enough for
                    // only one option.
                    return new[] { new Point(0, 0) };
            }
        }
    }
}
