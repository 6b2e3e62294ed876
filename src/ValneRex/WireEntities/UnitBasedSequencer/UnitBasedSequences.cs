/*
 * Plain data shapes for the unit-based sequencer's wire messages. They cover mission selection
 * graphics and text, requests that report a selected or completed mission with scores and saved
 * data, and the activity the server assigns. Types nest rather than refer to each other by id. For
 * example, a SequenceAssignmentsRequest holds a MissionCompleted, the completed activity data and
 * a list of saved data. Every member is a public get/set property with no logic.
 */
using System.Collections.Generic;

using ValneRex.WireEntities.ActivityCompleted;
using Point = QuaviTix.Point;

namespace ValneRex.WireEntities.UnitBasedSequencer
{
    public class MissionSelectionData
    {
        public string ThemeIcon { get; set; }
        public string ThemeTitle { get; set; }
        public List<string> ReadingGraphics { get; set; }
        public string MissionItemName { get; set; }
        public string MissionItemBrief { get; set; }
        public string MissionItemDebrief { get; set; }
        /// <summary>
        /// Together with SizeOfItemInGraphic, this locates the item inside the reading graphic as a
        /// top-left corner plus a width W and height H.
        /// </summary>
        public Point TopLeftCornerOfItemInGraphic { get; set; }
        public Dimension SizeOfItemInGraphic { get; set; }
    }

    public class Dimension
    {
        public double W { get; set; }
        public double H { get; set; }
    }

    public class MissionUiMetadata
    {
        public string Zone { get; set; }
        public MissionSelectionData MissionSelectionData { get; set; }
    }

    public class ProvideSupportedActivitiesDetailsResponse
    {
        /// <summary>
        /// Typed as object, so its contents are given no shape here.
        /// </summary>
        public object ProvideSupportedActivitiesDetails { get; set; }
    }

    public class SequenceAssignmentsRequest
    {
        public MissionCompleted MissionCompleted { get; set; }
        public UnitSequenceActivityCompletedData CompletedActivityData { get; set; }
        public MissionSelected MissionSelected { get; set; }
        public IEnumerable<UnitSequencerSavedData> SavedData { get; set; }
    }

    public class MissionSelected
    {
        public string Mission { get; set; }
    }

    public class MissionCompleted
    {
        public string Mission { get; set; }
    }

    public class UnitSequenceActivityCompletedData
    {
        public string SequenceIdentifier { get; set; }
        public string Activity { get; set; }
        /// <summary>
        /// This is an int while UnitSequencerActivity.Dataset is a short, so copying an assigned
        /// dataset such as 12 into completion data widens without loss.
        /// </summary>
        public int Dataset { get; set; }
        public List<Score> Scores { get; set; }
        public TestSectionInstance TestResults { get; set; }
    }

    /// <summary>
    /// Saved data is grouped under an identifier, each group holding its own ActivitySavedData
    /// pairs.
    /// </summary>
    public class UnitSequencerSavedData
    {
        public string Identifier { get; set; }
        public IEnumerable<ActivitySavedData> SavedDataPair { get; set; }
    }

    public class UnitSequencerActivity
    {
        public string SequenceIdentifier { get; set; }
        public TestSection TestSection { get; set; }
        public string Activity { get; set; }
        public short Dataset { get; set; }
        public string ActivitySpecificData { get; set; }
        public IEnumerable<ActivitySavedData> ActivitySavedData { get; set; }
        public int TimesPlayed { get; set; }
    }
}
