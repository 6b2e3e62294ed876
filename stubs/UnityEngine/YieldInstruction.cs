// Stand-in for Unity 5's UnityEngine.YieldInstruction: the base of what a coroutine can yield to wait.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
