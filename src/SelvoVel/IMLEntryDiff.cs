using System.Collections.Generic;

namespace SelvoVel
{
    /// <summary>
    /// Entries to download (Adds) and to remove (Deletes) for one activity. Both lists start empty
    /// rather than null.
    /// </summary>
    public class IMLEntryDiff
    {
        public IMLEntryDiff()
        {
            Adds = new List<Common.ImlEntry>();
            Deletes = new List<Common.ImlEntry>();
        }

        public List<Common.ImlEntry> Deletes { get; set; }

        public List<Common.ImlEntry> Adds { get; set; }

        /// <summary>
        /// Does the processed activity exist on the client at all?
        /// </summary>
        public bool ProcessedIMLExists { get; set; }
    }
}
