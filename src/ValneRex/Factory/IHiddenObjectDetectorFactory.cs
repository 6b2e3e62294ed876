/*
 * Builds a detector from a graphic, detection and mask rectangles, an optional logger, and
 * showRect, which is off by default.
 */
using QuaviTix;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IHiddenObjectDetectorFactory
    {

        IHiddenObjectDetector Create(
			IGraphic detectorGraphic, 
			Rect detectRect, 
			Rect maskRect,
            ILogger logger = null, 
            bool showRect = false
        );
    }
}
