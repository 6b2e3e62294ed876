namespace ValneRex.Primitives
{
    /// <summary>
    /// Device services the media download needs: keeping the device awake and reading its free space.
    /// </summary>
    public interface IDeviceUtilities
    {
        /// <summary>
        /// Keeps the device from sleeping, e.g. while a long download runs.
        /// </summary>
        void PreventSleep();

        /// <summary>
        /// Lets the device sleep again.
        /// </summary>
        void EnableSleep();

        /// <summary>
        /// Free space on the device in bytes; -1 when it is not known.
        /// </summary>
        double GetTotalFreeSpace();
    }
}
