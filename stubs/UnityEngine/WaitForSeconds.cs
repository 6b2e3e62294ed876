// Stand-in for Unity 5's UnityEngine.WaitForSeconds: a coroutine yielding it resumes after that many seconds of game time.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }
}
