// Stand-in for Unity 5's UnityEngine.TrailRenderer: a trail behind a moving object; settings only remembered.
namespace UnityEngine
{
    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; }

        public float startWidth { get; set; }

        public float endWidth { get; set; }
    }
}
