// Part of the stand-in for the program's servers: a student of the servers' file, with the activities of the session.
using System.Collections.Generic;

namespace Servers
{
    public class RosterStudent : RosterUser
    {
        public string StudentName { get; set; }

        public string FirstLanguage { get; set; }

        public int SessionMinutes { get; set; }

        public List<SequenceStep> Sequence { get; set; } = new List<SequenceStep>();
    }
}
