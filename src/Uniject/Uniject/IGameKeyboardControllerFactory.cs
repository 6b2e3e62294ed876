namespace Uniject
{
    /// <summary>
    /// Creates game keyboard controllers.
    /// </summary>
    public interface IGameKeyboardControllerFactory
    {
        IGameKeyboardController Create();
    }
}
