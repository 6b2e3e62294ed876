/*
 * Device utilities that do nothing: sleep calls are ignored, and free space is reported as -1.
 */
using ValneRex.Primitives;

namespace Lanvania.Framework
{
    public class NoopDeviceUtilities : IDeviceUtilities
    {
        public NoopDeviceUtilities()
        {
        }

        public void PreventSleep()
        {
        }

        public void EnableSleep()
        {
        }

        public double GetTotalFreeSpace()
        {
            return -1;
        }
    }
}
