/*
 * Event arguments that carry an array of RecordingInfo entries to store.
 */
using System;
using ValneRex.Framework;

namespace ValneRex
{
    public class ActivityStoreRecordingsEventArgs : EventArgs
    {
        public RecordingInfo[] RecordingData
        {
            get;set;
        }
    }
}
