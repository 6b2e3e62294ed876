using System;
using System.Collections.Generic;
using ValneRex.Enum;

namespace ValneRex
{
    /// <summary>
    /// Reports which activity and data set ended. The nullable members stay null when they do not
    /// apply to this ending.
    /// </summary>
    public class ActivityEndedEventArgs : EventArgs
    {
        public string Activity { get; set; }

        public int DataSet { get; set; }

        /// <summary>
        /// Data dictionary that contains Activity specific values
        /// </summary>
        public Dictionary<string, string> ActivitySpecific { get; set; }
        /// <summary>
        /// GUID of the ReviewableActivityNode.
        /// </summary>
        /// <remarks>Nullable because not all activities are reviewabale and we do not have to
        /// give it values</remarks>
        public Guid? ReviewableActivityNode { get; set; }
        /// <summary>
        /// The type of skip that occured, not for "normal" endings
        /// </summary>
        public SkipType? SkippedType { get; set; }

        public bool NonSequencedActivity { get; set; }
    }
}
