// Stand-in for Unity 5's UnityEngine.CharacterController: moves an object by a motion (no collisions); it always stands on the ground.
namespace UnityEngine
{
    public sealed class CharacterController : Collider
    {
        public Vector3 center { get; set; }

        public float height { get; set; } = 2f;

        public bool isGrounded
        {
            get { return true; }
        }

        public Vector3 velocity { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }
    }
}
