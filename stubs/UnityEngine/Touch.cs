// Stand-in for Unity 5's UnityEngine.Touch: one finger on a touch screen; the stand-in has no touch screen, so none is ever made.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public int fingerId { get; set; }

        public TouchPhase phase { get; set; }

        public Vector2 position { get; set; }

        public int tapCount { get; set; }
    }
}
