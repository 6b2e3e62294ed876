/*
 * Adds a SpanishTitle string to a menu display item and stores it as given in its own backing
 * field.
 */
using SelvoVel.ActivityMenu;

namespace SelvoVel.SpanishActivityMenu
{
    public class SpanishActivityMenu_DisplayItem : ActivityMenu_DisplayItem
    {
        public string SpanishTitle
        {
            get
            {
                return _SpanishTitle;
            }
            set
            {
                _SpanishTitle = value;
            }
        }

        private string _SpanishTitle;
    }
}
