// Stand-in for Unity 5's invoke queue (UnityEngine.StandIn.PendingInvoke): one pending MonoBehaviour.InvokeRepeating call.
namespace UnityEngine.StandIn
{
    internal sealed class PendingInvoke
    {
        public string MethodName;

        /// <summary>
        /// Game time (Time.time) at which the method is next called.
        /// </summary>
        public float Due;

        /// <summary>
        /// Seconds between calls; 0 calls it once.
        /// </summary>
        public float RepeatRate;
    }
}
