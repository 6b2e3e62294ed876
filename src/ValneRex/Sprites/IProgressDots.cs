using System;
using QuaviTix;
using ValneRex.Components;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Progress shown as a row of dots, one per question.
    /// </summary>
    public interface IProgressDots : IProgressComponent, IDownloadable, IDisposable
    {
        Point Location { get; set; }

        double Width { get; }

        void CenterOnScreenAtY(int y);
    }
}
