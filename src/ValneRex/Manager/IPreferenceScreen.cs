/*
 * A preference screen with Cancel and Done press events, Show and Hide methods alongside a
 * settable Visible flag, and a hit test for a point.
 */
using System;
using QuaviTix;

namespace ValneRex.Manager
{
    public interface IPreferenceScreen : ISpritesUsed
    {
        bool Visible { get; set; }

        event EventHandler<EventArgs> CancelPressBegan;
        event EventHandler<EventArgs> CancelPressed;
        event EventHandler<EventArgs> DonePressBegan;
        event EventHandler<EventArgs> DonePressed;

        void Show();

        void Hide();

        bool IsIntersecting(Point point);
    }
}
