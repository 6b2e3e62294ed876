/*
 * Extends a menu submenu with Spanish display text, sub-heading, title and icon strings. Each
 * property only reads and writes its own backing field, with no checks on null or empty values.
 */
using SelvoVel.ActivityMenu;

namespace SelvoVel.SpanishActivityMenu
{
    public class SpanishActivityMenu_SubMenu : ActivityMenu_SubMenu
    {
        public string DisplayTextSpanish
        {
            get
            {
                return _SpanishDisplayText;
            }
            set
            {
                _SpanishDisplayText = value;
            }
        }

        private string _SpanishDisplayText;

        public string SubHeadingSpanish
        {
            get
            {
                return _SpanishSubHeading;
            }
            set
            {
                _SpanishSubHeading = value;
            }
        }

        private string _SpanishSubHeading;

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

        /// <summary>
        /// SpanishIcon only holds a string, and nothing in this class loads or checks it.
        /// </summary>
        public string SpanishIcon
        {
            get
            {
                return _SpanishIcon;
            }
            set
            {
                _SpanishIcon = value;
            }
        }

        private string _SpanishIcon;
    }
}
