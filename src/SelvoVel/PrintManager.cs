using ValneRex;
using ValneRex.Framework;
using ValneRex.Manager;

namespace SelvoVel
{
    /// <summary>
    /// Prints an activity's work. This host has no printer, so a print request is only logged.
    /// </summary>
    public class PrintManager : IPrintManager
    {
        private readonly ILogger _logger;

        public PrintManager(ILogger logger)
        {
            _logger = logger;
        }

        public void GenerateAndPrint(IActivity activity)
        {
            _logger.InfoFormat("No printer: the printout of {0} (data set {1}) is not printed", activity.ActivityName, activity.DataSet);
        }
    }
}
