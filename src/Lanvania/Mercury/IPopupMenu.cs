using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Shows a message with one or two buttons, each with a callback.
    /// </summary>
    public interface IPopupMenu
    {
        void ShowMessage(string message, string button1, Action callback1, string button2 = null, Action callback2 = null);
    }
}
