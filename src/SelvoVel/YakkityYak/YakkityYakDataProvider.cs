/*
 * Reads a game's layout values and per-dataset settings through an IDynamicDataProvider.
 * Per-dataset values come from the JSON object returned for a dataset number; layout values are
 * read straight from the provider by fixed keys.
 */
using System.Collections.Generic;
using ValneRex.Framework;
using QuaviTix;

namespace SelvoVel.YakkityYak
{
    public class YakkityYakDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public YakkityYakDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the provider before any getter can run.
        /// </summary>
        public YakkityYakDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public List<string> GetTargetSkillsForDataset(int dsNum)
        {
            List<string> targetSkills = null;

            var ds = _dynamicDataProvider.GetDatasetJson(dsNum);
            // Reads the TargetSkills entry of dataset dsNum, converted to a list of strings.
            targetSkills = _dynamicDataProvider.ToStringList(ds["TargetSkills"]);

            return targetSkills;
        }

        public List<int> GetTargetSoundsForDataset(int dsNum)
        {
            List<int> targetSoundIds = null;

            var ds = _dynamicDataProvider.GetDatasetJson(dsNum);
            var soundIds = _dynamicDataProvider.ToIntArray(ds["TargetSoundList"]);
            // Copies the converted int array into a new list the caller may change.
            targetSoundIds = new List<int>(soundIds);

            return targetSoundIds;
        }

        public List<Point> GetBoxLocations()
        {
            return _dynamicDataProvider.Get<List<Point>>("BoxLocations");
        }

        public List<Point> GetOpenBoxLocations()
        {
            return _dynamicDataProvider.Get<List<Point>>("OpenBoxLocations");
        }

        public List<Point> GetClosedBoxLocations()
        {
            return _dynamicDataProvider.Get<List<Point>>("ClosedBoxLocations");
        }

        public List<Point> GetVideoFrameLocations()
        {
            return _dynamicDataProvider.Get<List<Point>>("PtsVideoFrame");
        }

        /// <summary>
        /// One inner list of points per entry, read from the PtsStar key.
        /// </summary>
        public List<List<Point>> GetStarLocations()
        {
            return _dynamicDataProvider.Get<List<List<Point>>>("PtsStar");
        }

        public List<int> GetBackgroundScrollYValues()
        {
            // Y values read from the BackgroundScroll key and returned as stored.
            return _dynamicDataProvider.Get<List<int>>("BackgroundScroll");
        }

    }
}
