// Stand-in for Unity 5's UnityEngine.Renderer: what draws an object; its materials and flags are only remembered.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials;

        public bool enabled { get; set; } = true;

        public bool castShadows { get; set; }

        public bool receiveShadows { get; set; }

        public Bounds bounds { get; set; }

        /// <summary>
        /// The materials; one blank material until set.
        /// </summary>
        public Material[] materials
        {
            get { return _materials ?? (_materials = new[] { new Material((Shader)null) }); }
            set { _materials = value; }
        }

        public Material material
        {
            get { return materials[0]; }
            set { materials[0] = value; }
        }
    }
}
