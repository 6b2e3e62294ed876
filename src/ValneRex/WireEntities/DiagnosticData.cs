/*
 * Holds the skills the server expects to be scored.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    public class DiagnosticData
    {
        public IEnumerable<Skill> ExpectedSkillsToBeScored { get; set; }
    }
}
