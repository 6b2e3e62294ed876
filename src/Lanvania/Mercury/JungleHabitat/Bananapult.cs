using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Lanvania.Mercury.JungleHabitat
{
    /// <summary>
    /// The bananapult bought for the habitat. It needs no placing; disposing it removes it.
    /// </summary>
    public class Bananapult : IDisposable
    {
        public Bananapult(GameObject gameObject)
        {
            GameObject = gameObject;
        }

        public GameObject GameObject { get; private set; }

        public void Dispose()
        {
            Object.Destroy(GameObject);
        }
    }
}
