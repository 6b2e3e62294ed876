/*
 * Builds mic visualizers, handing each the caller's graphic, media set, layout and sampling
 * options together with the graphic factory, random factory and state manager this factory was
 * given, so callers supply only what differs per visualizer.
 */
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    public class MicVisualizerFactory : IMicVisualizerFactory
    {
        private readonly IGraphicFactory _graphicFactory;
        private readonly IRandomFactory _randomFactory;
        private readonly StateManager _stateManager;

        public MicVisualizerFactory(IGraphicFactory graphicFactory, IRandomFactory randomFactory, StateManager stateManager)
        {
            _graphicFactory = graphicFactory;
            _randomFactory = randomFactory;
            _stateManager = stateManager;
        }

        /// <summary>
        /// Every call returns a new MicVisualizer; the defaults give a bar visualization with zero
        /// graphics, no offset, no parent and real sampling.
        /// </summary>
        public IMicVisualizer Create(IGraphic visualizationGraphic, IMediaSet mediaSet, string visualizationGraphicMediaName, VisualizationType visualizationType = VisualizationType.Bar,
            int numberOfGraphics = 0, double xOffset = 0, double yOffset = 0, ISprite parent = null, bool useFakeSampling = false)
        {
            return new MicVisualizer(visualizationGraphic, _graphicFactory, mediaSet, visualizationGraphicMediaName, visualizationType, numberOfGraphics, xOffset, yOffset, parent,
                useFakeSampling, _randomFactory, _stateManager);
        }
    }
}
