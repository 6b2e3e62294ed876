// Part of the automation lab server's stand-in: one job, a test activity to run on a dataset in a test mode, with
// the script the lab hands out with it (if any).
using System;
using System.Globalization;

namespace LabServer
{
    public class LabJob
    {
        public LabJob(string test, int dataset = 0, string mode = "Default", string script = "")
        {
            Test = test;
            Dataset = dataset;
            Mode = mode;
            Script = script;
        }

        public string Test { get; private set; }
        public int Dataset { get; private set; }
        public string Mode { get; private set; }

        /// <summary>
        /// The test's script: "key=value" pairs separated by ';' (a script mode's answer key,
        /// "0=true;1=false"); empty for none.
        /// </summary>
        public string Script { get; private set; }

        /// <summary>
        /// "Test_Name", "Test_Name:dataset", "Test_Name:dataset:Mode" or "Test_Name:dataset:Mode:script".
        /// </summary>
        public static LabJob Parse(string text)
        {
            var parts = text.Split(new[] { ':' }, 4);
            if (parts[0].Length == 0)
            {
                throw new FormatException("A job is Test_Name[:dataset[:Mode[:script]]], not " + text);
            }
            return new LabJob(parts[0], parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0, parts.Length > 2 ? parts[2] : "Default",
                parts.Length > 3 ? parts[3] : string.Empty);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} dataset {1} {2}", Test, Dataset, Mode);
        }
    }
}
