/*
 * Creates a microphone visualizer from a graphic, a media set and a media name. By default it uses
 * bar style, zero graphics, zero offsets, no parent and fake sampling off.
 */
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IMicVisualizerFactory
    {
        IMicVisualizer Create(IGraphic visualizationGraphic, IMediaSet mediaSet, string visualizationGraphicMediaName, VisualizationType visualizationType = VisualizationType.Bar, int numberOfGraphics = 0, double xOffset = 0, double yOffset = 0, ISprite parent = null, bool useFakeSampling = false);
    }
}
