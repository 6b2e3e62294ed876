using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A pauseable timer raising warning, out-of-time and forced let's-go events.
    /// </summary>
    public interface IRewardGameTimer : IPauseable
    {
        event Action Warning;
        event Action OutOfTime;
        event Action ForceLetsGo;
    }
}
