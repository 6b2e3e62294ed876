/*
 * Creates rectangle controllers, either plain or as drawable rectangle controllers.
 */
namespace Uniject.ActivityFramework
{
    public interface IRectangleControllerFactory
    {
        IRectangleController Create();

        IRectangleDrawingController CreateDrawable();
    }
}
