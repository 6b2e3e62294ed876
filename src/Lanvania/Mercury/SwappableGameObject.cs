using System;
using QuaviTix.Extensions;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Holds one GameObject under this object, its Node. SwapGameObject puts a new one in its
    /// place, at the node's origin, and destroys the old one.
    /// </summary>
    public class SwappableGameObject : MonoBehaviour, ISwappableGameObject
    {
        public event Action GameObjectSwapped;

        private GameObject _current;

        public Transform Node
        {
            get { return transform; }
        }

        /// <summary>
        /// Until the first swap, the node's first child.
        /// </summary>
        public GameObject GetGameObject()
        {
            if (_current == null && Node.childCount > 0)
                _current = Node.GetChild(0).gameObject;

            return _current;
        }

        public void SwapGameObject(GameObject newGameObject)
        {
            var old = GetGameObject();

            newGameObject.transform.SetParent(Node, false);
            newGameObject.transform.localPosition = Vector3.zero;
            newGameObject.transform.localRotation = Quaternion.identity;
            _current = newGameObject;

            if (old != null)
                Destroy(old);

            GameObjectSwapped.RaiseAction();
        }
    }
}
