/*
 * Groups the inputs a question player needs into one settable bag: the activity, random factory,
 * test type, current question and whether it opens a layout or passage, the result, location and
 * logging managers, plus a randomisation flag and per-question and progress-bar lookups.
 */
using ValneRex.Factory;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class QuestionPlayerDependencies
    {
        public Activity Activity { get; set; }
        public IRandomFactory RandomFactory { get; set; }
        public TestType TestType { get; set; }
        public bool IsFirstQuestionOfLayout { get; set; }
        public bool IsFirstQuestionOfPassage { get; set; }
        public TestQuestion TestQuestion { get; set; }
        public TestResultsManager TestResults { get; set; }
        public LocationManager LocationManager { get; set; }
        public ValneRex.Framework.ILogger LoggingManager { get; set; }

        public bool Randomize { get; set; }
        public System.Collections.Generic.Dictionary<string, string> QuestionToQuestionData { get; set; }
        public System.Collections.Generic.Dictionary<string, int> ProgressBarData { get; set; }

    }
}
