/*
 * Declares a factory whose Create method hands out an ITextController.
 */
using Uniject.ActivityFramework;

namespace Uniject
{
    public interface ITextControllerFactory
    {
        ITextController Create();
    }
}
