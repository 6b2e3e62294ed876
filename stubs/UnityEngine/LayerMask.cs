// Stand-in for Unity 5's UnityEngine.LayerMask: a set of layers; only referenced.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int _mask;

        /// <summary>
        /// Unity's built-in layers by name; -1 for any other name, as there are no user layers.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }
    }
}
