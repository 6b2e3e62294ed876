using System;
using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Shows the microphone input level with graphics while it runs.
    /// </summary>
    public interface IMicVisualizer : IDisposable
    {
        Point Location { get; set; }

        Point RegPoint { get; set; }

        bool Visible { get; set; }

        int ZIndex { get; set; }

        void Start();

        void Stop();
    }
}
