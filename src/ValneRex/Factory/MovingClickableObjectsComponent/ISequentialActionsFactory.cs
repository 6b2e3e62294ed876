/*
 * Declares a factory that creates a sequential actions object without parameters.
 */
using ValneRex.Components.MovingClickableObjectsComponent;

namespace ValneRex.Factory.MovingClickableObjectsComponent
{
    public interface ISequentialActionsFactory
    {
        ISequentialActions Create();
    }
}
