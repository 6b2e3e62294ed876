/*
 * Builds hidden-object detectors: the detect and mask areas are each turned into a rectangle by
 * the injected rectangle factory, with a null sprite passed explicitly, and the optional logger
 * and debug-rectangle flag are set on the new detector after it is constructed.
 */
using QuaviTix;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory
{
	public class HiddenObjectDetectorFactory : IHiddenObjectDetectorFactory
	{
		private IRectangleFactory _rectangleFactory;

		public HiddenObjectDetectorFactory(IRectangleFactory rectangleFactory)
		{
		    _rectangleFactory = rectangleFactory;
		}

		public IHiddenObjectDetector Create(IGraphic detectorGraphic, Rect detectRect, Rect maskRect, ILogger logger = null, bool showRect = false)
		{
            return new Implementation.HiddenObjectDetector(detectorGraphic, _rectangleFactory.Create(detectRect, (ISprite)null), _rectangleFactory.Create(maskRect, (ISprite)null))
            {
                Logger = logger,
				ShowDebugRect = showRect
			};
		}
	}
}
