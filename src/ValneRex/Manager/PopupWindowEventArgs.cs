using System;
using System.Collections.Generic;

namespace ValneRex.Manager
{
    /// <summary>
    /// WindowId identifies which popup raised the click. The activity fields mirror those sent when
    /// an activity ends.
    /// </summary>
    public class PopupWindowButtonClickEventArgs : EventArgs
    {
        public string Activity { get; set; }

        public int DataSet { get; set; }

        public int WindowId { get; set; }

        /// <summary>
        /// Data dictionary that contains Activity specific values
        /// </summary>
        public Dictionary<string, string> ActivitySpecific { get; set; }

        /// <summary>
        /// Number of times the activity has been run through.
        /// </summary>
        public int TimesThrough { get; set; }

        /// <summary>
        /// Any server state information that we need to send back for future trickling purposes.
        /// </summary>
        public object State { get; set; }


        /// <summary>
        /// This is only used in the Automation Factory.  We cannot simulate regular button input as audio will
        /// continue to play when subscribed to any of the events.  We cannot send this as a flag because some button
        /// actions will be from the students and the Automation Factory will need to know whether to interrupt audio
        /// or not.
        /// </summary>
        public bool AutomationInterruptMedia { get; set; }
    }

    /// <summary>
    /// Carries the newly selected index of a popup list.
    /// </summary>
    public class PopupWindowSelectionChangedEventArgs : EventArgs
    {
        public int SelectedIndex { get; set; }
    }

    /// <summary>
    /// Carries the text currently entered, along with the popup it came from.
    /// </summary>
    public class PopupWindowButtonInputEventArgs : EventArgs
    {
        public string CurrentText { get; set; }

        public int WindowId { get; set; }
    }
}
