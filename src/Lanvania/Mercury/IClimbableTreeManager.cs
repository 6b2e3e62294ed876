/*
 * Keeps a registry of climbables that callers add, remove and list.
 */
namespace Lanvania.Mercury
{
    public interface IClimbableTreeManager
    {
        void Register(IClimbable climbable);
        void UnRegister(IClimbable climbable);
        IClimbable[] Climbables { get; }
    }
}
