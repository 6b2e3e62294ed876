/*
 * Reports 0 on all three accelerometer axes and reads no device input.
 */
using ValneRex.Primitives;

namespace Uniject
{
    public class NoopAccelerometerController : IAccelerometerController
    {
        public double AccelerometerInputX
        {
            get { return 0; }
        }

        public double AccelerometerInputY
        {
            get { return 0; }
        }

        public double AccelerometerInputZ
        {
            get { return 0; }
        }
    }
}
