/*
 * Creates window controllers through a single parameterless factory method.
 */
namespace Uniject.ActivityFramework
{
    public interface IWindowControllerFactory
    {
        IWindowController Create();
    }
}
