/*
 * Makes rows of progress dots, each new one sharing the global media container, graphic factory
 * and rectangle factory given to this factory.
 */
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Progress dots take their graphics from the global media.
    /// </summary>
    public class ProgressDotsFactory : IProgressDotsFactory
    {
        private readonly GlobalMediaContainer _globalMediaContainer;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IRectangleFactory _rectangleFactory;

        public ProgressDotsFactory(GlobalMediaContainer globalMediaContainer, IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory)
        {
            _globalMediaContainer = globalMediaContainer;
            _graphicFactory = graphicFactory;
            _rectangleFactory = rectangleFactory;
        }

        /// <summary>
        /// Unless told otherwise a row has twelve dots with no gap between them; both values pass
        /// through unchanged.
        /// </summary>
        public IProgressDots Create(int numberDots = 12, int dotGap = 0)
        {
            return new ProgressDots(_globalMediaContainer, _graphicFactory, _rectangleFactory, numberDots, dotGap);
        }
    }
}
