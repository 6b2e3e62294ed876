/*
 * Turns the activity's dynamic JSON data into typed dataset objects and supplies fixed layout
 * tables for the three Venn regions. GetDatasetData reads the dataset's Buttons array and its
 * StoryCirclesTrayData object through the wrapped IDynamicDataProvider, and RegionInfo returns a
 * positional list for each region.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.StoryCircles
{
    public class StoryCirclesDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// The chained constructor runs first, so _dynamicDataProvider is already set when LoadJson
        /// is called.
        /// </summary>
        public StoryCirclesDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public StoryCirclesDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public StoryCirclesDatasetData GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);
            var storyCirclesActivityData = new StoryCirclesDatasetData
            {
                DatasetNumber = dataset
            };

            // The Buttons value is turned back into a string and parsed again as a list of
            // dictionaries; a null result makes the method return null instead of partial data.
            var buttonsRaw =
                _dynamicDataProvider.GetFromJson<List<Dictionary<string, object>>>(datasetData["Buttons"].ToString());
            if(buttonsRaw == null) return null;

            Dictionary<string, object> location;
            // Every entry needs Text, AudioLine, ButtonGraphic, CorrectRegion and Location keys; a
            // missing key throws KeyNotFoundException, and a non-string value under a string key
            // throws InvalidCastException.
            foreach (var button in buttonsRaw)
            {
                location = _dynamicDataProvider.ToDictionary(button["Location"]);
                // CorrectRegion may be a number or a numeric string, since Convert.ToInt16 accepts
                // both, and Enum.ToObject does not check that the value names a member. A Location
                // of {"X": 120, "Y": 40} becomes Point(120.0, 40.0).
                storyCirclesActivityData.Buttons.Add(new StoryCirclesButtonData
                {
                    Text = (string)button["Text"],
                    AudioLine = (string)button["AudioLine"],
                    ButtonGraphic = (string)button["ButtonGraphic"],
                    CorrectRegion = (RegionLocation)System.Enum.ToObject(typeof(RegionLocation), System.Convert.ToInt16(button["CorrectRegion"])),
                    Location = new Point(System.Convert.ToDouble(location["X"]), System.Convert.ToDouble(location["Y"]))
                });
            }

            // Ten string fields, five for each side: setting, character, problem, solution and
            // title.
            var tray = _dynamicDataProvider.ToDictionary(datasetData["StoryCirclesTrayData"]);

            storyCirclesActivityData.StoryCirclesTrayData = new StoryCirclesTrayData
            {
                LeftSetting = (string)tray["LeftSetting"],
                LeftCharacter = (string)tray["LeftCharacter"],
                LeftProblem = (string)tray["LeftProblem"],
                LeftSolution = (string)tray["LeftSolution"],
                LeftTitle = (string)tray["LeftTitle"],
                RightSetting = (string)tray["RightSetting"],
                RightCharacter = (string)tray["RightCharacter"],
                RightProblem = (string)tray["RightProblem"],
                RightSolution = (string)tray["RightSolution"],
                RightTitle = (string)tray["RightTitle"]
            };
            return storyCirclesActivityData;
        }

        /// <summary>
        /// Returns fourteen entries read by position, so their order is the contract: indices 0 to
        /// 7 are Points and 8 to 13 are asset names. Left and Right hold null at 4 and "" at 9,
        /// while Center fills both, so callers must handle those empty slots. Any other
        /// RegionLocation value returns null.
        /// </summary>
        public List<object> RegionInfo(RegionLocation location)
        {
            switch (location)
            {
                case RegionLocation.Left:
                    return new List<object>
                    {
                        new Point(33, 59),
                        new Point(-17, -20),
                        new Point(33, 59),
                        new Point(114, 5),
                        null,
                        new Point(157, 95),
                        new Point(124, 189),
                        new Point(157, 283),
                        "story1_icon",
                        "",
                        "venn_left",
                        "venn_left_dim",
                        "venn_left_hi",
                        "venn_left_audio"
                    };
                case RegionLocation.Center:
                    return new List<object>
                    {
                        new Point(280, 82),
                        new Point(-19, -19),
                        new Point(280, 82),
                        new Point(326, 5),
                        new Point(410, 5),
                        new Point(127, 101),
                        new Point(127, 160),
                        new Point(127, 222),
                        "story1_icon",
                        "story2_icon",
                        "venn_center",
                        "venn_center_dim",
                        "venn_center_hi",
                        "venn_center_audio"
                    };
                case RegionLocation.Right:
                    return new List<object>
                    {
                        new Point(406, 59),
                        new Point(-17, -20),
                        new Point(406, 59),
                        new Point(626, 5),
                        null,
                        new Point(217, 95),
                        new Point(250, 189),
                        new Point(217, 283),
                        "story2_icon",
                        "",
                        "venn_right",
                        "venn_right_dim",
                        "venn_right_hi",
                        "venn_right_audio"
                    };
                default:
                    return null;
            }
        }
    }
}
