using System;

namespace Lanvania.Mercury.AI.BehaviorTree
{
    /// <summary>
    /// Declares a disposable AI tree that exposes a settable current node.
    /// </summary>
    public interface IBehaviorTree : IAI, IDisposable
    {
        IBehavior CurrentNode { get; set; }
    }
}
