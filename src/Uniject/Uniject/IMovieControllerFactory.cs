/*
 * Declares a factory whose Create method hands out an IMovieController.
 */
namespace Uniject
{
    public interface IMovieControllerFactory
    {
        IMovieController Create();
    }
}
