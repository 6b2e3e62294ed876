namespace Uniject.Impl
{
    /// <summary>
    /// Creates overlay screen controllers.
    /// </summary>
    public interface IOverlayScreenControllerFactory
    {
        IOverlayScreenController Create();
    }
}
