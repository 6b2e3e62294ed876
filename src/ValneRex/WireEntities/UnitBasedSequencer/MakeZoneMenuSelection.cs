/*
 * Wire entity pairing one mission with the menu elements offered for it.
 */
using QuaviTix;
using System.Collections.Generic;

namespace ValneRex.WireEntities.UnitBasedSequencer
{
    public class MakeZoneMenuSelection
    {
        public Mission Mission { get; set; }
        public List<MenuElement> MenuElements { get; set; }
    }
}
