/*
 * Creates sequential action managers; each call builds a new manager that shares the logger and
 * the sequential-actions factory stored at construction.
 */
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Framework;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Factory.MovingClickableObjectsComponent
{
    public class SequentialActionManagerFactory : ISequentialActionManagerFactory
    {
        private readonly ILogger _logger;
        private readonly ISequentialActionsFactory _sequentialActions;

        /// <summary>
        /// Both arguments are stored as given and handed to every manager created later.
        /// </summary>
        public SequentialActionManagerFactory(
            ILogger logger,
            ISequentialActionsFactory sequentialActions)
        {
            _logger = logger;
            _sequentialActions = sequentialActions;
        }

        public ISequentialActionManager Create()
        {
            return new SequentialActionManager(_logger, _sequentialActions);
        }
    }
}
