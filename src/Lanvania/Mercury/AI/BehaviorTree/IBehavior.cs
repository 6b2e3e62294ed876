/*
 * Defines behavior-tree nodes whose Tick reports Success, Failure or Running, called either with
 * the tree or with a parent.
 */
using System;

namespace Lanvania.Mercury.AI.BehaviorTree
{
    public enum Status
    {
        Success,
        Failure,
        Running
    }

    public interface IBehavior : IDisposable
    {
        Status Tick(IBehaviorTree tree);
        Status Tick(IBehaviorParent tree);
        void Reset();

        IBehaviorTree Tree { get; set; }
    }
}
