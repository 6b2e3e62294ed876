/*
 * Holds the list of hat store button entries as one settable object.
 */
using System.Collections.Generic;

namespace Lanvania.Mercury
{
    public class HatStore
    {
        public List<HatStoreButtonData> HatButtons { get; set; }
    }

}
