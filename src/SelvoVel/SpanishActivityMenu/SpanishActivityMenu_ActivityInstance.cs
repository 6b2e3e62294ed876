/*
 * Extends a menu activity instance with four Spanish text properties: activity type, display text,
 * sub-heading and title. Each property reads and writes its own backing field with no checks, so
 * null and empty strings are stored exactly as given.
 */
using SelvoVel.ActivityMenu;

namespace SelvoVel.SpanishActivityMenu
{
    public class SpanishActivityMenu_ActivityInstance : ActivityMenu_ActivityInstance
    {
        public string ActivityTypeSpanish
        {
            get
            {
                return _SpanishActivityType;
            }
            set
            {
                _SpanishActivityType = value;
            }
        }

        private string _SpanishActivityType;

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

        /// <summary>
        /// SpanishTitle shares its name with the properties on SpanishActivityMenu_DisplayItem and
        /// SpanishActivityMenu_SubMenu, but each class keeps its own field.
        /// </summary>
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
