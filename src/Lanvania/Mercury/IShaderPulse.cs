/*
 * Starts and stops a shader pulse effect.
 */
namespace Lanvania.Mercury
{
    public interface IShaderPulse
    {
        void Play();
        void Stop();
    }
}
