using System;
using ValneRex.Enum;

namespace ValneRex.UI
{
    /// <summary>
    /// The bar of navigation buttons. It is hidden (IsShowing null), minimized (false) or fully
    /// shown (true); a press on its LetsGo button raises LetsGoButtonPressed.
    /// </summary>
    public interface INavBar
    {
        /// <summary>
        /// Null while hidden offscreen, false while minimized, true while fully shown.
        /// </summary>
        bool? IsShowing { get; }

        /// <summary>
        /// Shows the bar, minimized when initial is true, sliding into place when useTransition
        /// is true.
        /// </summary>
        void LegacyShow(bool initial = false, bool useTransition = false);

        /// <summary>
        /// With useTransition the bar slides to its minimized place; without, it is hidden
        /// offscreen at once.
        /// </summary>
        void LegacyHide(bool useTransition = false);

        /// <summary>
        /// Enables the button; hidden keeps it out of sight while enabled.
        /// </summary>
        void EnableButton(NavBarButton button, bool hidden = false);

        /// <summary>
        /// Disables the button; hidden also takes it out of sight, otherwise it is grayed.
        /// </summary>
        void DisableButton(NavBarButton button, bool hidden = false);

        void StartFlashing(NavBarButton button);

        void StopFlashing(NavBarButton button);

        /// <summary>
        /// Disables every button and hides the bar.
        /// </summary>
        void Disable();

        event EventHandler<LetsGoButtonPressedEventArgs> LetsGoButtonPressed;
    }
}
