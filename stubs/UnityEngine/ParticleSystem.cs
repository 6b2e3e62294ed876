// Stand-in for Unity 5's UnityEngine.ParticleSystem: emits nothing; a played system is never alive.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Play(bool withChildren)
        {
        }

        public void Stop()
        {
        }

        public bool IsAlive(bool withChildren)
        {
            return false;
        }
    }
}
