namespace ValneRex.Primitives
{
    /// <summary>
    /// The device's acceleration along each axis; 0 where there is no accelerometer.
    /// </summary>
    public interface IAccelerometerController
    {
        double AccelerometerInputX { get; }

        double AccelerometerInputY { get; }

        double AccelerometerInputZ { get; }
    }
}
