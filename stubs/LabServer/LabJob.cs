// Part of the automation lab server's stand-in: one job, a test activity to run on a dataset in a test mode.
using System;
using System.Globalization;

namespace LabServer
{
    public class LabJob
    {
        public LabJob(string test, int dataset = 0, string mode = "Default")
        {
            Test = test;
            Dataset = dataset;
            Mode = mode;
        }

        public string Test { get; private set; }
        public int Dataset { get; private set; }
        public string Mode { get; private set; }

        /// <summary>
        /// "Test_Name", "Test_Name:dataset" or "Test_Name:dataset:Mode".
        /// </summary>
        public static LabJob Parse(string text)
        {
            var parts = text.Split(':');
            if (parts.Length > 3 || parts[0].Length == 0)
            {
                throw new FormatException("A job is Test_Name[:dataset[:Mode]], not " + text);
            }
            return new LabJob(parts[0], parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0, parts.Length > 2 ? parts[2] : "Default");
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} dataset {1} {2}", Test, Dataset, Mode);
        }
    }
}
