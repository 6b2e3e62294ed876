/*
 * Lets timers be registered with a ticker and unregistered from it.
 */
namespace Lanvania.Mercury
{
    public interface ITimerTicker
    {
        void RegisterTimer(ITimer timer);
        void UnregisterTimer(ITimer timer);
    }
}
