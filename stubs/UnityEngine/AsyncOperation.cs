// Stand-in for Unity 5's UnityEngine.AsyncOperation: a background operation; the stand-in's operations are done at once.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }
    }
}
