/*
 * Toggles nav menu control and blinking; disabling defaults to non-permanent with the button
 * disabled.
 */
namespace Lanvania.Mercury
{
    public interface INavMenuControl
    {
        void EnableControl();
        void DisableControl(bool permanent = false, bool disableButton = true);
        void Blink();
        void StopBlink();
    }
}
