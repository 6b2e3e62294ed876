/*
 * Defines press event argument types, each extending PressEventArgs with one settable string for a
 * page heading, a section heading, a paragraph word or sidebar text.
 */
using System;
using ValneRex.Manager;

namespace SelvoVel.InformationalText
{
    public class PageHeadingEventArgs : PressEventArgs
    {
        public String Heading { get; set; }
    }

    public class SectionHeadingEventArgs : PressEventArgs
    {
        public String SectionHeading { get; set; }
    }

    public class ParagraphEventArgs : PressEventArgs
    {
        public String Word { get; set; }
    }

    public class SidebarEventArgs : PressEventArgs
    {
        public String SidebarText { get; set; }
    }
}
