// Part of the automation lab server's stand-in: the result the lab client posted for a job.
using System.Collections.Generic;
using System.Linq;

namespace LabServer
{
    public class LabResult
    {
        public LabResult(LabJob job, bool passed, bool timedOut, IList<string> unreached, string errors)
        {
            Job = job;
            Passed = passed;
            TimedOut = timedOut;
            Unreached = unreached;
            Errors = errors;
        }

        public LabJob Job { get; private set; }
        public bool Passed { get; private set; }
        public bool TimedOut { get; private set; }

        /// <summary>
        /// The checkpoints ("state.interaction") the test declared and never reached.
        /// </summary>
        public IList<string> Unreached { get; private set; }

        public string Errors { get; private set; }

        /// <summary>
        /// "Test_Name dataset N Mode PASS", or FAIL with what failed.
        /// </summary>
        public override string ToString()
        {
            if (Passed)
            {
                return Job + " PASS";
            }

            var causes = new List<string>();
            if (Unreached.Any())
            {
                causes.Add("never reached " + string.Join(", ", Unreached));
            }
            if (TimedOut)
            {
                causes.Add("timed out");
            }
            if (!string.IsNullOrEmpty(Errors))
            {
                causes.Add("errors: " + Errors.Replace("\n", " | "));
            }
            return Job + " FAIL" + (causes.Any() ? " (" + string.Join("; ", causes) + ")" : string.Empty);
        }
    }
}
