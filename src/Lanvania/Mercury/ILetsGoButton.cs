using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Signals the let's-go action, which callers can also force.
    /// </summary>
    public interface ILetsGoButton
    {
        event Action OnLetsGo;
        void ForceLetsGo();
    }
}
