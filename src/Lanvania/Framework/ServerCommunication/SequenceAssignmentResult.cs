/*
 * Reports a sequencer assignment outcome that carries at most one of three payloads: a zone menu
 * selection, an activity or a mission selection, depending on which constructor overload is used.
 */
using ValneRex.WireEntities.UnitBasedSequencer;

namespace Lanvania.Framework.ServerCommunication
{
    public class SequenceAssignmentResult : RequestResult
    {
        /// <summary>
        /// Private setters fix the payload once the constructor returns, so readers must check
        /// which property was set.
        /// </summary>
        public MakeZoneMenuSelection MakeZoneMenuSelection { get; private set; }
        public UnitSequencerActivity Activity { get; private set; }
        public MakeMissionSelection MakeMissionSelection { get; private set; }

        /// <summary>
        /// Sets only the success flag and leaves all three payloads at their defaults.
        /// </summary>
        public SequenceAssignmentResult(bool success)
            : base(success)
        { }

        /// <summary>
        /// A bare null second argument would not compile because three overloads would match it.
        /// </summary>
        public SequenceAssignmentResult(bool success, UnitSequencerActivity activity)
            :base(success)
        {
            this.Activity = activity;
        }

        public SequenceAssignmentResult(bool success, MakeZoneMenuSelection makeZoneMenuSelection)
            :base(success)
        {
            this.MakeZoneMenuSelection = makeZoneMenuSelection;
        }

        public SequenceAssignmentResult(bool success, MakeMissionSelection makeMissionSelection): base(success)
        {
            MakeMissionSelection = makeMissionSelection;
        }
    }
}
