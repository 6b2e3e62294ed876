/*
 * Creates word splitters, passing the text, graphic and rectangle factories given once at
 * construction on to each WordSplitter along with the per-call settings.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using Lanvania.Framework.Components.Implementation;

namespace Lanvania.Framework.Components.Factory
{
    public class WordSplitterFactory : IWordSplitterFactory
    {
        protected readonly ITextFactory TextFactory;
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IRectangleFactory RectangleFactory;

        public WordSplitterFactory(ITextFactory textFactory, IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory)
        {
            TextFactory = textFactory;
            GraphicFactory = graphicFactory;
            RectangleFactory = rectangleFactory;
        }

        /// <summary>
        /// Arguments pass through unchanged. Callers that leave them out get a move distance of 25
        /// and a font size of 60, with no separator highlight and no parent.
        /// </summary>
        public IWordSplitter Create(string word, Point location, IMediaSet mediaSet, string separatorName, string separatorHighlight = null,
            ISprite parent = null, int moveDistance = 25, double fontSize = 60)
        {
            return new WordSplitter(TextFactory, GraphicFactory, RectangleFactory, word, location, mediaSet, separatorName,
                separatorHighlight, parent, moveDistance, fontSize);
        }
    }
}
