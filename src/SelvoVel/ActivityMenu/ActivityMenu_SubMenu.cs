namespace SelvoVel.ActivityMenu
{
    /// <summary>
    /// A menu entry that opens a screen of its children; Background names the colour scheme of
    /// that screen.
    /// </summary>
    public class ActivityMenu_SubMenu : ActivityMenu_DisplayItem
    {
        public string Background { get; set; }
    }
}
