/*
 * Creates the image family of controllers: plain images, pointers, pages and drawable images.
 */
namespace Uniject.ActivityFramework
{
    public interface IImageControllerFactory
    {
        IImageController Create();

        IPointerController CreatePointer();

        IPageController CreatePage();

        IImageDrawingController CreateDrawable();
    }
}
