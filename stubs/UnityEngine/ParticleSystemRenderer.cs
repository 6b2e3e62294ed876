// Stand-in for Unity 5's UnityEngine.ParticleSystemRenderer: the renderer of a particle system.
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
