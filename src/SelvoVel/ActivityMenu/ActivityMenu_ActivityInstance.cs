namespace SelvoVel.ActivityMenu
{
    /// <summary>
    /// A menu entry that starts an activity on a dataset, with its activity-specific data as
    /// written in the menu data.
    /// </summary>
    public class ActivityMenu_ActivityInstance : ActivityMenu_DisplayItem
    {
        public string ActivityName { get; set; }
        public int DataSet { get; set; }
        public string ActivityType { get; set; }
        public string ActivitySpecific { get; set; }
    }
}
