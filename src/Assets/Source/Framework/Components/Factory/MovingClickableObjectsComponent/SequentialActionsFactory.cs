/*
 * Creates sequential action lists; Create builds a fresh SequentialActions on each call, and every
 * instance receives the one logger passed to this factory, held in a readonly field.
 */
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Framework;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Factory.MovingClickableObjectsComponent
{
    public class SequentialActionsFactory : ISequentialActionsFactory
    {
        private readonly ILogger _logger;

        public SequentialActionsFactory(
            ILogger logger)
        {
            _logger = logger;
        }

        public ISequentialActions Create()
        {
            return new SequentialActions(_logger);
        }
    }
}
