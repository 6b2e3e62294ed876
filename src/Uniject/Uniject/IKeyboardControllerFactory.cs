/*
 * Declares a factory whose Create method hands out an IKeyboardController.
 */
namespace Uniject
{
    public interface IKeyboardControllerFactory
    {
        IKeyboardController Create();
    }
}
