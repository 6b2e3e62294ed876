/*
 * Creates a word splitter for a word at a location with a separator graphic. By default the move
 * distance is 25 and the font size is 60.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IWordSplitterFactory
    {
        IWordSplitter Create(string word, Point location, IMediaSet mediaSet, string separatorName, string separatorHighlight = null,
            ISprite parent = null, int moveDistance = 25, double fontSize = 60);
    }
}
