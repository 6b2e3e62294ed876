/*
 * Event data carrying the booster bit that was collected. The value is fixed once the object is
 * constructed.
 */
using System;

namespace ValneRex.Framework
{
    public class BoosterBitCollectedEventArgs : EventArgs
    {
        public IBoosterBit BoosterBit { get; private set; }

        public BoosterBitCollectedEventArgs(IBoosterBit boosterBit)
        {
            BoosterBit = boosterBit;
        }
    }
}
