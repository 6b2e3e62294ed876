/*
 * Exposes a read-only WaitState for objects that can be waited on.
 */
namespace ValneRex.Framework
{
    public interface ICanWait
    {
        WaitState WaitState { get; }
    }
}
