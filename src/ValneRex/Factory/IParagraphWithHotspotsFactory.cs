/*
 * Creates a hotspot paragraph from text with blanks and the correct words. By default context
 * clues are null, the font is 22, the size is 350 by 300 and hotspots are set up.
 */
using ValneRex.Components;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IParagraphWithHotspotsFactory
    {
        IParagraphWithHotspots Create(string withBlanks, List<string> correctWords, List<string> contextClues = null, int fontSize = 22, int width = 350, int height = 300,
            bool setupHotspots = true);
    }
}
