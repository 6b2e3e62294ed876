/*
 * Declares a factory that creates a sequential action manager without parameters.
 */
using ValneRex.Components.MovingClickableObjectsComponent;

namespace ValneRex.Factory.MovingClickableObjectsComponent
{
    public interface ISequentialActionManagerFactory
    {
        ISequentialActionManager Create();
    }
}
