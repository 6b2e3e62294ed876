/*
 * Starts and stops coroutines given as IEnumerator routines.
 */
using System.Collections;

namespace Lanvania.Mercury
{
    public interface ICoroutine
    {
        void StartCoroutine(IEnumerator routine);
        void StopCoroutine(IEnumerator routine);
    }
}
