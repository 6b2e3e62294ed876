/*
 * Manages pop-up windows. It shows text, error, warp, password and preference windows, adds and
 * removes windows, and reports whether the password window, the warp window or any window is
 * active.
 */
using System;
using ValneRex.Primitives;

namespace ValneRex.Manager
{
    public interface IPopupWindowManager
    {
        bool PasswordWindowShowing { get; }

        bool WarpWindowShowing { get; }

        bool Automation { get; set; }

        bool IsActive { get; }

        event EventHandler<PopupWindowButtonClickEventArgs> Warped;

        event EventHandler<EventArgs> ProtectedKeysActivated;

        /// <summary>
        /// Each Show method and AddWindow return an int, the same type that RemoveWindowByID and
        /// GetWindowByID take.
        /// </summary>
        int ShowText(string text);

        int ShowError(string error);

        int ShowWarpDialog();

        int ShowPasswordInfo(string text);

        int ShowPasswordBox();

        int AddWindow(IWindow window);

        void RemoveWindow(IWindow window);

        void RemoveWindowByID(int id);

        IWindow GetWindowByID(int id);

        int ShowPreferencesWindow();
    }
}
