/*
 * Heartbeat payload of six values; Equals compares every one of them, and ToString prints each on
 * its own labelled line.
 */
namespace ValneRex.WireEntities
{
    public class HeartbeatData
    {
        public int SessionTime { get; set; }
        public string Status { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int? PrescribedSessionTime { get; set; }
        public string ProductTag { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // 'as' yields null for any other type, so such an argument returns false here.
            var val = obj as HeartbeatData;
            if (val == null) return false;

            // Strings compare by value; the nullable PrescribedSessionTime matches when both are
            // null or both hold the same number.
            return SessionTime == val.SessionTime &&
                   Status == val.Status &&
                   StartTime == val.StartTime &&
                   EndTime == val.EndTime &&
                   PrescribedSessionTime == val.PrescribedSessionTime &&
                   ProductTag == val.ProductTag;
        }

        /// <summary>
        /// Every label starts with a newline, so the output begins with a line break; a null value
        /// prints nothing after its label.
        /// </summary>
        public override string ToString()
        {
            string data = "\nSessionTime: " + SessionTime;
            data += "\nStartTime: " + StartTime;
            data += "\nEndTime: " + EndTime;
            data += "\nStatus: " + Status;
            data += "\nPrescribedSessionTime: " + PrescribedSessionTime;
            data += "\nProductTag: " + ProductTag;

            return data;
        }
    }
}
