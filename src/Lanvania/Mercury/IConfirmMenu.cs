/*
 * Shows a message with confirm and decline buttons and reports either press through an event.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IConfirmMenu
    {
        event Action YesPressed;
        event Action NoPressed;
        void ShowMenu(string message);
        void ShowMenu(string message, string confirmText, string declineText);
    }
}
