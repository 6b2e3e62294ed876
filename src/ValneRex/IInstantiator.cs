/*
 * Routes Unity GameObject creation, destruction and component lookup through an interface instead
 * of static engine calls.
 */
using System.Collections.Generic;
using QuaviTix;
using UnityEngine;

namespace ValneRex
{
    public interface IInstantiator
    {
        GameObject Instantiate(GameObject gameObject);
        void Destroy(GameObject gameObject);
        T GetComponent<T>(GameObject go);
        /// <summary>
        /// Only AddComponent is constrained to MonoBehaviour. GetComponent and GetComponents accept
        /// any type.
        /// </summary>
        T AddComponent<T>(GameObject go) where T : MonoBehaviour;
        List<T> GetComponents<T>(GameObject go);
    }
}
