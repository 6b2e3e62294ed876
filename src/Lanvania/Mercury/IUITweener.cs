/*
 * Plays a UI tween forward or in reverse.
 */
namespace Lanvania.Mercury
{
    public interface IUITweener
    {
        void PlayForward();
        void PlayReverse();
    }
}
