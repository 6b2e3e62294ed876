/*
 * Lets code that is not a MonoBehaviour start and stop Unity coroutines by running them on the
 * hook component given to the constructor.
 */
using System.Collections;
using UnityEngine;

namespace Lanvania.Mercury
{
    public class CoroutineManager : ICoroutine
    {
        MonoBehaviour _hook;
        public CoroutineManager(MonoBehaviour hook)
        {
            _hook = hook;
        }

        public void StartCoroutine(IEnumerator routine)
        {
            _hook.StartCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            _hook.StopCoroutine(routine);
        }
    }
}
