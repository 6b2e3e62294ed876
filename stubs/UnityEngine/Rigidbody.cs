// Stand-in for Unity 5's UnityEngine.Rigidbody: physics settings of an object, only remembered.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public Vector3 velocity { get; set; }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
        }
    }
}
