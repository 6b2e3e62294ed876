using QuaviTix;
using ValneRex.Enum;

namespace ValneRex.WireEntities.UnitBasedSequencer
{
    /// <summary>
    /// This class is the response from a GetSequenceAssignment request
    /// </summary>
    public class GetSequenceAssignmentResponse
    {
        /// <summary>
        /// Each property holds one kind of instruction: show a menu, play an activity, or choose a
        /// mission.
        /// </summary>
        public MakeZoneMenuSelection MakeMenuSelection { get; set; }

        public UnitSequencerActivity PlayActivity { get; set; }

        public MakeMissionSelection MakeMissionSelection { get; set; }
    }


}
