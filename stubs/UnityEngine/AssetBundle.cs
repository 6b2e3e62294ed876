// Stand-in for Unity 5's UnityEngine.AssetBundle: a downloaded bundle of assets; empty.
namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal AssetBundle()
        {
        }
    }
}
