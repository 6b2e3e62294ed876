/*
 * Plays a UI sound on request.
 */
namespace Lanvania.Mercury
{
    public interface IUISoundSource
    {
        void PlaySound();
    }
}
