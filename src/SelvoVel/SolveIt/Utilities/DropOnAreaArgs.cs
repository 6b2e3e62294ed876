using System;
using QuaviTix;

namespace SelvoVel.SolveIt.Utilities
{
    /// <summary>
    /// Container for passing args back on drop events
    /// </summary>
    public class DropOnAreaArgs
    {
        /// <summary>
        /// Location and TextDropped are set independently; neither setter requires the other to be
        /// assigned first.
        /// </summary>
        private Point m_location;
        /// <summary>
        /// No check is made on assignment, so TextDropped may be null or empty and readers must
        /// handle both.
        /// </summary>
        private string m_textDropped;

        /// <summary>
        /// The Location that was dropped on
        /// </summary>
        public Point Location
        {
            get { return m_location; }
            set { m_location = value; }
        }

        /// <summary>
        /// The String dropped
        /// </summary>
        public string TextDropped
        {
            get { return m_textDropped; }
            set { m_textDropped = value; }
        }
    }
}
