using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Carries the id of the item that was picked or set, such as a hair, pattern or pants type.
    /// </summary>
    public class IDEventArgs : EventArgs
    {
        public IDEventArgs(int id)
        {
            ID = id;
        }

        public int ID { get; private set; }
    }
}
