/*
 * Hands out keyboard components that all share one controller and the application object. The
 * factory builds the controller itself, and each Create call wraps both in a new
 * GameKeyboardComponent.
 */
namespace Lanvania.Framework.Components.Factory
{
    using Lanvania.Framework.Components.Implementation;
    using ValneRex.Components;
    using ValneRex.Factory;
    using Uniject;

    public class GameKeyboardComponentFactory : IGameKeyboardComponentFactory
    {
        #region Fields
        protected readonly IGameKeyboardController _gameKeyboardController;
        protected readonly Interface.Framework.IApplication _application;
        #endregion Fields

        /// <summary>
        /// The controller is created once here. Every component returned by Create shares that same
        /// controller instance.
        /// </summary>
        public GameKeyboardComponentFactory(IGameKeyboardControllerFactory gameKeyboardControllerFactory, Interface.Framework.IApplication application)
        {
            // The controller factory is called here and nowhere else, so a null factory fails at
            // construction rather than at Create.
            _gameKeyboardController = gameKeyboardControllerFactory.Create();
            _application = application;
        }

        public IGameKeyboardComponent Create()
        {
            // The application is not checked for null and is passed on as stored.
            return new GameKeyboardComponent(_gameKeyboardController, _application);
        }
    }
}
