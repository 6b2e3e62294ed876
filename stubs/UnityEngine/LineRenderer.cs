// Stand-in for Unity 5's UnityEngine.LineRenderer: a drawn line through points, only remembered.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref _positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }
    }
}
