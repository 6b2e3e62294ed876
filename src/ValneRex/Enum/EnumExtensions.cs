/*
 * Lists the navigation bar buttons as an extension method on NavBarButton; the value it is called
 * on is ignored.
 */
using System.Collections.Generic;
using QuaviTix;
using UnityEngine;

namespace ValneRex.Enum
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets the list of all navigation bar buttons.
        /// </summary>
        public static List<NavBarButton> GetNavBarButtons(this NavBarButton button)
        {
            // Builds a new nine-item list in this fixed order on every call, so callers may change
            // the result freely.
            return new List<NavBarButton>
                {
                    NavBarButton.CheckMark, 
                    NavBarButton.Pause, 
                    NavBarButton.Listen, 
                    NavBarButton.L1, 
                    NavBarButton.Printer, 
                    NavBarButton.PlayAgain,
                    NavBarButton.MoveOn,
                    NavBarButton.LetsGo,
                    NavBarButton.Museum
                };
        }
    }
}
