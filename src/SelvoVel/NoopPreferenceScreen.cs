using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// Preferences screen that shows nothing: Visible stays false, no point falls on it and none
    /// of its events is ever raised.
    /// </summary>
    public class NoopPreferenceScreen : IPreferenceScreen
    {
        private List<IDownloadable> _spritesUsed;

        public event EventHandler<EventArgs> CancelPressBegan;
        public event EventHandler<EventArgs> CancelPressed;
        public event EventHandler<EventArgs> DonePressBegan;
        public event EventHandler<EventArgs> DonePressed;

        /// <summary>
        /// Setting it has no effect.
        /// </summary>
        public bool Visible
        {
            get { return false; }
            set { }
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }

        public bool IsIntersecting(Point point)
        {
            return false;
        }

        /// <summary>
        /// Created on the first call and the same empty list returned afterwards.
        /// </summary>
        public List<IDownloadable> GetSpritesUsed()
        {
            return _spritesUsed ?? (_spritesUsed = new List<IDownloadable>());
        }
    }
}
