/*
 * Turns a JSON string of mission records into a list of MissionData for mission selection. GetData
 * has the dynamic data provider parse the stored string into an array of mission schemas. It then
 * parses each record's UiMetadata string again into UiMetadataJsonSchema. Records that have
 * selection data get every display field copied. The rest become placeholder entries carrying only
 * identifier, state and an empty ReadingGraphics list.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.DeLoreanLessonSelection
{
    public class DeLoreanLessonSelectionDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        /// <summary>
        /// Only the two-argument constructor sets this, so with the single-argument one GetData
        /// returns null.
        /// </summary>
        private readonly string _json;

        public DeLoreanLessonSelectionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public DeLoreanLessonSelectionDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _json = json;
        }
        
        public List<MissionData> GetData()
        {
            // Null or empty input yields null rather than an empty list, so callers must check for
            // null.
            if(_json == null || _json == "") return null;

            var retList = new List<MissionData>();
            var missionJson = _dynamicDataProvider.GetFromJson<MissionDataJsonSchema[]>(_json);
            foreach (var datum in missionJson)
            {
                // UiMetadata is itself a JSON string nested inside each record, so it needs a
                // second parse.
                var uiMD = _dynamicDataProvider.GetFromJson<UiMetadataJsonSchema>(datum.UiMetadata);

                // A record without MissionSelectionData takes the placeholder branch below.
                if (uiMD.MissionSelectionData != null)
                {
                    // ThemeIconGilded is derived by appending "_gilded" to ThemeIcon, so "star"
                    // becomes "star_gilded".
                    retList.Add(new MissionData()
                                    {
                                        Identifier = datum.Identifier,
                                        State = datum.State,
                                        Zone = uiMD.Zone,
                                        MissionItemBrief = uiMD.MissionSelectionData.MissionItemBrief,
                                        MissionItemDebrief = uiMD.MissionSelectionData.MissionItemDebrief,
                                        MissionItemName = uiMD.MissionSelectionData.MissionItemName,
                                        ReadingGraphics = uiMD.MissionSelectionData.ReadingGraphics,
                                        SizeOfItemInGraphic = uiMD.MissionSelectionData.SizeOfItemInGraphic,
                                        ThemeIcon = uiMD.MissionSelectionData.ThemeIcon,
                                        ThemeTitle = uiMD.MissionSelectionData.ThemeTitle,
                                        ThemeIconGilded = uiMD.MissionSelectionData.ThemeIcon + "_gilded",
                                        TopLeftCornerOfItemInGraphic = uiMD.MissionSelectionData.TopLeftCornerOfItemInGraphic
                                    });
                }
                else
                {
                    // dummy zone
                    retList.Add(new MissionData()
                    {
                        Identifier = datum.Identifier,
                        State = datum.State,
                        ReadingGraphics = new List<string>()
                    });
                }
                
            }

            // Holds one entry per input record, in the input array's order.
            return retList;
        }

    }

    /// <summary>
    /// Shape expected of the nested UiMetadata JSON; Zone may be set even when MissionSelectionData
    /// is absent.
    /// </summary>
    class UiMetadataJsonSchema
    {
        public string Zone { get; set; }
        public MissionSelectionDataJsonSchema MissionSelectionData { get; set; }
    }

    class MissionSelectionDataJsonSchema
    {
        public string ThemeIcon { get; set; }
        public string ThemeTitle { get; set; }
        public List<string> ReadingGraphics { get; set; }
        public string MissionItemName { get; set; }
        public string MissionItemBrief { get; set; }
        public string MissionItemDebrief { get; set; }
        public Point TopLeftCornerOfItemInGraphic { get; set; }
        public Dimension SizeOfItemInGraphic { get; set; }
    }

    /// <summary>
    /// Width and height pair used for SizeOfItemInGraphic.
    /// </summary>
    public struct Dimension
    {
        public double W { get; set; }
        public double H { get; set; }
    }
}
