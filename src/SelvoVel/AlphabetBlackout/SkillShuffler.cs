using System.Collections.Generic;
using System.Linq;
using ValneRex.Factory;

namespace SelvoVel.AlphabetBlackout
{
    /// <summary>
    /// Picks targets at random until each is mastered (answered correctly MinCorrect times) or has
    /// been asked MaxAssessments times, and keeps the counts per target.
    /// </summary>
    public class SkillShuffler
    {
        private readonly IRandomFactory _randomFactory;
        private readonly List<string> _targets;
        private string _lastTarget;

        public SkillShuffler(IRandomFactory randomFactory, List<string> targets, int minCorrect, int maxAssessments)
        {
            _randomFactory = randomFactory;
            _targets = targets;
            MinCorrect = minCorrect;
            MaxAssessments = maxAssessments;
            NumTimesCorrect = targets.ToDictionary(t => t, t => 0);
            NumTimesAssessed = targets.ToDictionary(t => t, t => 0);
        }

        public int MinCorrect { get; private set; }

        public int MaxAssessments { get; private set; }

        public Dictionary<string, int> NumTimesCorrect { get; private set; }

        public Dictionary<string, int> NumTimesAssessed { get; private set; }

        public bool MoreTargetsToAssess
        {
            get { return TargetsToAssess().Any(); }
        }

        /// <summary>
        /// True when every target was mastered.
        /// </summary>
        public bool GotAllCorrect
        {
            get { return _targets.All(t => NumTimesCorrect[t] >= MinCorrect); }
        }

        /// <summary>
        /// A random target still to assess; the one just asked is avoided while another is left.
        /// </summary>
        public string GetNextTarget()
        {
            var candidates = TargetsToAssess().ToList();
            if (candidates.Count > 1)
            {
                candidates.Remove(_lastTarget);
            }
            _lastTarget = candidates[_randomFactory.Next(candidates.Count)];
            return _lastTarget;
        }

        public void RecordSkill(string target, bool correct)
        {
            NumTimesAssessed[target]++;
            if (correct)
            {
                NumTimesCorrect[target]++;
            }
        }

        public List<string> GetMasteredSkills()
        {
            return _targets.Where(t => NumTimesCorrect[t] >= MinCorrect).ToList();
        }

        public List<string> GetNonMasteredSkills()
        {
            return _targets.Where(t => NumTimesCorrect[t] < MinCorrect).ToList();
        }

        private IEnumerable<string> TargetsToAssess()
        {
            return _targets.Where(t => NumTimesCorrect[t] < MinCorrect && NumTimesAssessed[t] < MaxAssessments);
        }
    }
}
