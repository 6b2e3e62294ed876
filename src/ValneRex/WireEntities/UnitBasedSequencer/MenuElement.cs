using System.Collections.Generic;

namespace ValneRex.WireEntities.UnitBasedSequencer
{
    /// <summary>
    /// One entry of a zone menu; an entry holds either sub-entries or the first activity to play.
    /// </summary>
    public class MenuElement
    {
        public string Identifier { get; set; }
        public string Description { get; set; }
        public List<MenuElement> MenuElements { get; set; }
        public UnitSequencerActivity FirstActivity { get; set; }
        /// <summary>
        /// Identifiers of the entries that must be satisfied before this one.
        /// </summary>
        public List<string> Prerequisites { get; set; }
        /// <summary>
        /// A JSON document of its own, naming the entry's icons and text.
        /// </summary>
        public string UiMetadata { get; set; }
        public bool Captive { get; set; }
        public bool Satisfied { get; set; }
        public bool MostRecentlyPlayedMenuElement { get; set; }
    }
}
