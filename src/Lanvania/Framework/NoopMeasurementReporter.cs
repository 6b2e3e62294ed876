using ValneRex.Framework;

namespace Lanvania.Framework
{
    /// <summary>
    /// Reports no measurement anywhere.
    /// </summary>
    public class NoopMeasurementReporter : IMeasurementReporter
    {
        public void Report(int measurement, MeasurementStandards standards)
        {
        }
    }
}
