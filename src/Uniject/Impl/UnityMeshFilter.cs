using Assets.Plugins.Uniject.Primitives;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Wraps the MeshFilter on a GameObject, adding one when there is none.
    /// </summary>
    public class UnityMeshFilter : ComponentBase, IMeshFilter
    {
        private readonly MeshFilter _meshFilter;
        private IMesh _mesh;

        public UnityMeshFilter(GameObjectBase parent, GameObject gameObject)
            : base(parent)
        {
            _meshFilter = gameObject.GetComponent<MeshFilter>();

            if (_meshFilter == null)
            {
                _meshFilter = gameObject.AddComponent<MeshFilter>();
            }
        }

        /// <summary>
        /// Takes a UnityMesh; null takes the mesh away.
        /// </summary>
        public IMesh Mesh
        {
            get { return _mesh; }
            set
            {
                _mesh = value;
                _meshFilter.mesh = value == null ? null : ((UnityMesh)value).InternalUnityObject;
            }
        }

        public override void Dispose()
        {
            if (_mesh != null)
            {
                _mesh.Dispose();
                _mesh = null;
            }

            base.Dispose();
        }
    }
}
