/*
 * Per-skill result whose counts and mastery flag are nullable, so each may be absent, plus its
 * question responses.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities.ActivityCompleted
{
    public class Score
    {
        public string Skill { get; set; }
        public int? NumPossible { get; set; }
        public int? NumCorrect { get; set; }
        public bool? Mastered { get; set; }
        public IEnumerable<QuestionResponse> QuestionResponses { get; set; }
    }
}
