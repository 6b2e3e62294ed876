using System;
using System.Collections.Generic;

namespace ValneRex
{
    /// <summary>
    /// SavedData is null unless the raiser assigns a dictionary.
    /// </summary>
    public class SaveActivityProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Data to be saved
        /// </summary>
        public Dictionary<string, string> SavedData { get; set; }
    }
}
