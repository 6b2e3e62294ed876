using System;
using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A clock drawn with digit graphics that counts the time up or down.
    /// </summary>
    public interface IGraphicalClock : IHighlightable, IDownloadable, IDisposable
    {
        Point Location { get; set; }

        bool IsRunning { get; }

        void Start();

        void Stop();

        void Reset();

        /// <summary>
        /// Shows the given time, in the text form GeTime returns.
        /// </summary>
        void SetTime(string time);

        string GeTime();
    }
}
