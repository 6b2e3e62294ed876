// Part of the stand-in for the program's servers: one activity of a student's session, on a dataset.
namespace Servers
{
    public class SequenceStep
    {
        public string Activity { get; set; }

        public int DataSet { get; set; }
    }
}
