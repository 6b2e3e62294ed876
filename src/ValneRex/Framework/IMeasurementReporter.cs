/*
 * Reports one integer measurement together with a MeasurementStandards value.
 */
namespace ValneRex.Framework
{
    public interface IMeasurementReporter
    {
        void Report(int measurement, MeasurementStandards standards);
    }
}
