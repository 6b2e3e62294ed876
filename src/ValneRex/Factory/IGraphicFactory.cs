using QuaviTix;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    /// <summary>
    /// Graphics from a media set wait on a network task, while graphics from a resource path load
    /// directly.
    /// </summary>
    public interface IGraphicFactory
    {
        /// <summary>
        /// Loads a <see cref="IGraphic"/> from the mediaset, which includes
        /// establishing a network task that must finish before the graphic
        /// is actually loaded. If you just need a path instead of a graphic,
        /// see the <see cref="MediaElementRSETask"/> model.
        /// </summary>
        IGraphic Create(
			IMediaSet mediaSet, 
			string mediaName, 
			ISprite parent = null,
			bool readable = false,
			bool visible = true
        );

        IDrawableGraphic CreateDrawable(
			IMediaSet mediaSet, 
			string mediaName, 
			bool invert, 
			Point drawOffset,
			ISprite parent = null
		);

        IPointer CreatePointer(IMediaSet mediaSet, string mediaName, ISprite parent = null);

        IPageSprite CreatePage(IMediaSet mediaSet, string mediaName, ISprite parent = null);

        /// <summary>
        /// Loads a <see cref="IGraphic"/> from the resourcePath, which loads directly
        /// without any network delay. If you need a graphic loaded from the media set,
        /// or want the we will establish a network request if the media set 
        /// graphics are not locally resident.
        /// </summary>
        IGraphic Create(IMediaSet mediaSet, string mediaName, string resourcePath, ISprite parent = null);

        /// <summary>
        /// Creates a graphical counter using the mediaset to access the number graphics.
        /// See the updater in the <see cref="IGraphicalCounter"/> and <see cref="IGraphicalClock"/> classes
        /// for further information.
        /// </summary>
        IGraphicalCounter CreateGraphicalCounter(
			IMediaSet mediaSet, 
			string mediaName, 
			Point startLocation, 
			int number = 0, 
			int digitOffset = 16,
			int minimumNumberOfDigits = 0, 
			bool visibility = true, 
			bool waitForDownload = true
		);

        /// <summary>
        /// Creates a graphical clock using the mediaset to access the number graphics.
        /// See the updater in the <see cref="IGraphicalClock"/> class for further information.
        /// </summary>
        IGraphicalClock CreateGraphicalClock(
			IMediaSet mediaSet, 
			bool countUp = true, 
			bool showHours = false, 
			int zIndex = 5
		);
    }
}
