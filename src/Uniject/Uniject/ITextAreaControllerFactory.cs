/*
 * Declares a factory whose Create method hands out an ITextAreaController.
 */
namespace Uniject
{
    public interface ITextAreaControllerFactory
    {
        ITextAreaController Create();
    }
}
