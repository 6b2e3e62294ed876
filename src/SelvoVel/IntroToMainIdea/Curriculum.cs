using ValneRex.Framework;

namespace SelvoVel.IntroToMainIdea
{
    /// <summary>
    /// The lessons an activity is sent on to, by product, unit, lesson and activity number. This
    /// program keeps no such map: what comes next is its orchestrator's (the menu, or a student's
    /// sequence from the server), so a selection is logged and taken.
    /// </summary>
    public class Curriculum
    {
        private readonly ILogger _logger;

        public Curriculum(ILogger logger)
        {
            _logger = logger;
        }

        public bool SelectActivity(string product, string unit, string lesson, int activity)
        {
            _logger.Info(string.Format("Curriculum: {0}, {1}, {2}, activity {3} selected; the orchestrator starts what comes next", product, unit, lesson, activity));
            return true;
        }
    }
}
