/*
 * Wraps a Unity AssetBundle so callers can pass it around as an IAssetBundle and take the engine
 * object back out when they need it.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Wraps a downloaded Unity asset bundle.
    /// </summary>
    public class UnityAssetBundle : IAssetBundle
    {
        private readonly AssetBundle _assetBundle;

        public UnityAssetBundle(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;
        }

        public AssetBundle InternalUnityObject
        {
            get { return _assetBundle; }
        }
    }
}
