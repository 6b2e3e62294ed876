/*
 * Plays, stops and destroys a tutorial arrow.
 */
namespace Lanvania.Mercury
{
    public interface ITutorialArrow
    {
        void Stop();
        void Play();
        void Destroy();

    }
}
