// Stand-in for Unity 5's UnityEngine.RenderSettings: scene lighting settings, only remembered.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class RenderSettings
    {
        public static Color ambientLight { get; set; }

        public static AmbientMode ambientMode { get; set; }

        public static Material skybox { get; set; }
    }
}
