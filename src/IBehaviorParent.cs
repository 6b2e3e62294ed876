/*
 * Behavior tree parent that exposes its tree and name, and turns a child's status into its own
 * status.
 */
using Lanvania.Mercury.AI.BehaviorTree;

public interface IBehaviorParent
{
    IBehaviorTree Tree { get; }
    Status TickFromChild( Status childStatus );
    string BehaviorName { get; }
}
