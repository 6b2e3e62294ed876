/*
 * Lets callers hand an object a behavior-tree node.
 */
using Lanvania.Mercury.AI.BehaviorTree;

namespace Lanvania.Mercury
{
    public interface IDynamic
    {
        void SetNode(IBehavior node);
    }
}
