/*
 * Declares a disposable, downloadable timer meter. Start returns a WaitEvent and defaults to 20000
 * ms, Resume needs an explicit duration, and FinishMeter defaults to 250 ms. Location and ZIndex
 * are methods here, not properties, and the red and green bars are exposed as test members.
 */
using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IProgressTimer : IDisposable, IDownloadable
    {
        void Location(Point location);
        void Show();
        void Hide();
        WaitEvent Start(int millis = 20000);
        void Pause();
        void Resume(int millis);
        void FinishMeter(int millis = 250);
        void ZIndex(int index);
        void StartFlashing();
        void StopFlashing();
        WaitEvent FadeIn(int millis, int opacity);
        void Opacity(int opacity);

        IGraphic test_RedBar { get; }
        IGraphic test_GreenBar { get; }
    }
}
