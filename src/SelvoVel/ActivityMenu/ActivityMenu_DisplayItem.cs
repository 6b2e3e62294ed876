/*
 * Abstract base for activity menu entries that holds display text, media, style and a nested list
 * of child entries, with defaults set by its constructor.
 */
using System;

namespace SelvoVel.ActivityMenu
{
   public abstract class ActivityMenu_DisplayItem
    {
        public string ScreenHeading { get; set; }
        public string Title { get; set; }
        public string Subheading { get; set; }
        public string MediaName { get; set; }
        /// <summary>
        /// Child entries make menu items into a tree, and the constructor starts this as an empty
        /// list.
        /// </summary>
        public System.Collections.Generic.List<ActivityMenu_DisplayItem> Children { get; set; }
        public bool Enabled { get; set; }
        public Common.Point? Point { get; set; }
        public string Type { get; set; }
        public string DisplayText { get; set; }
        public string Icon2 { get; set; }
        public string Key { get; set; }
        public string Style { get; set; }
        public bool IsSecondaryNavBarEnabled { get; set; }

        protected ActivityMenu_DisplayItem()
        {
            // An empty list lets callers add children without a null check. New entries also start
            // enabled, with an empty Type rather than null.
            this.Children = new System.Collections.Generic.List<ActivityMenu_DisplayItem>();
            this.Enabled = true;
            Type = string.Empty;
        }
    }
}
