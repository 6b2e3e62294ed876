/*
 * An IMediaElementLoader that does nothing: Load starts nothing, this class never raises
 * LoadCompleted, and the element is always reported as downloaded with a size of zero.
 */
using System;
using ValneRex.Event;
using ValneRex.Media;

namespace SelvoVel.Media
{
    public class NoopMediaElementLoader : IDisposable, IMediaElementLoader
    {
        public event EventHandler<MediaLoadCompletedEventArgs> LoadCompleted;

        public void Dispose()
        {
        }

        public void Load()
        {
        }

        public void MarkForRedownload()
        {
        }

        public bool CheckDownloadStatus()
        {
            return true;
        }

        /// <summary>
        /// Never assigned here, so it stays null; Disposed likewise stays false.
        /// </summary>
        public MediaElement MediaElement { get; private set; }

        public void ClearLoadCompleted()
        {
            LoadCompleted = null;
        }

        public int DownloadedSize
        {
            get
            {
                int oldSize = 0;
                return oldSize;
            }
        }

        public bool Disposed { get; private set; }
    }
}
