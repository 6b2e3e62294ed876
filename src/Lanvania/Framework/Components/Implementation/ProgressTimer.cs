using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// Countdown meter: a green bar, the whole time, that a red bar covers as the time runs, from
    /// the top down when vertical and from the left when horizontal. The red bar's share of the
    /// green bar is the share of the time used. Its art comes from the "Component_ProgressTimer"
    /// media, which the activity adds to its media set.
    /// </summary>
    public class ProgressTimer : IProgressTimer
    {
        private const string VerticalGreenBarName = "ProgressTimer_GreenBar";
        private const string VerticalRedBarName = "ProgressTimer_RedBar";
        private const string HorizontalGreenBarName = "ProgressTimer_GreenBar_Horizontal";
        private const string HorizontalRedBarName = "ProgressTimer_RedBar_Horizontal";

        private readonly IGraphic _greenBar;
        private readonly IGraphic _redBar;
        private readonly bool _vertical;

        /// <summary>
        /// The wait event from Start reads this list, so it is emptied and refilled in place: it
        /// holds the running fill of the red bar, or a pending event while paused.
        /// </summary>
        private readonly List<WaitEvent> _meterWaitEvents = new List<WaitEvent>();
        private readonly ConsolidatedWaitEvent _meterWaitEvent;

        public ProgressTimer(IMediaSet mediaSet, IGraphicFactory graphicFactory, bool vertical)
        {
            _vertical = vertical;
            _greenBar = graphicFactory.Create(mediaSet, vertical ? VerticalGreenBarName : HorizontalGreenBarName);
            _redBar = graphicFactory.Create(mediaSet, vertical ? VerticalRedBarName : HorizontalRedBarName, _greenBar);
            _redBar.Location = Point.Origin;
            _meterWaitEvent = new ConsolidatedWaitEvent(_meterWaitEvents);
        }

        public IGraphic test_RedBar
        {
            get { return _redBar; }
        }

        public IGraphic test_GreenBar
        {
            get { return _greenBar; }
        }

        public bool IsDownloaded
        {
            get { return _greenBar.IsDownloaded && _redBar.IsDownloaded; }
        }

        public DownloadWaitEvent Download()
        {
            _greenBar.Download();
            _redBar.Download();
            return new DownloadWaitEvent(this);
        }

        public void Location(Point location)
        {
            _greenBar.Location = location;
        }

        public void Show()
        {
            _greenBar.Visible = true;
        }

        public void Hide()
        {
            _greenBar.Visible = false;
        }

        /// <summary>
        /// Empties the meter and fills it with red over millis.
        /// </summary>
        public WaitEvent Start(int millis = 20000)
        {
            if (_vertical)
            {
                _redBar.Resize(_greenBar.Width, 0);
            }
            else
            {
                _redBar.Resize(0, _greenBar.Height);
            }

            FillRedBar(millis);
            return _meterWaitEvent;
        }

        /// <summary>
        /// Holds the red bar where it is (a resize to its own size takes the place of the fill);
        /// the wait event from Start stays unfinished until the meter is filled after a Resume or
        /// FinishMeter.
        /// </summary>
        public void Pause()
        {
            _redBar.ResizeTo(_redBar.Width, _redBar.Height, 0);
            _meterWaitEvents.Clear();
            _meterWaitEvents.Add(new TaskWaitEvent(new TaskCompletionSource<bool>().Task));
        }

        public void Resume(int millis)
        {
            FillRedBar(millis);
        }

        public void FinishMeter(int millis = 250)
        {
            FillRedBar(millis);
        }

        public void ZIndex(int index)
        {
            _greenBar.ZIndex = index;
        }

        public void StartFlashing()
        {
            _greenBar.StartFlashing();
            _redBar.StartFlashing();
        }

        public void StopFlashing()
        {
            _greenBar.StopFlashing();
            _redBar.StopFlashing();
        }

        /// <summary>
        /// Shows the meter and fades it to opacity (0 to 1) over millis.
        /// </summary>
        public WaitEvent FadeIn(int millis, int opacity)
        {
            Show();
            return new ConsolidatedWaitEvent(new List<WaitEvent>
            {
                _greenBar.FadeTo(millis, opacity),
                _redBar.FadeTo(millis, opacity)
            });
        }

        public void Opacity(int opacity)
        {
            _greenBar.Opacity = opacity;
            _redBar.Opacity = opacity;
        }

        public void Dispose()
        {
            _redBar.Dispose();
            _greenBar.Dispose();
        }

        /// <summary>
        /// Grows the red bar from its size now to the green bar's over millis.
        /// </summary>
        private void FillRedBar(int millis)
        {
            _meterWaitEvents.Clear();
            _meterWaitEvents.Add(_redBar.ResizeTo(_greenBar.Width, _greenBar.Height, millis));
        }
    }
}
