/*
 * Shows one progress marker as four overlapping graphics, one per ProgressStatus, and SetStatus
 * leaves at most one of them visible. Size and location are read from the neutral graphic, while
 * resizing, disposing and download checks apply to all four.
 */
using ValneRex.Sprites;
using System;
using QuaviTix;
using SelvoVel.Media;
using ValneRex.Media;
using ValneRex.Event;
using ValneRex.Components;

namespace SelvoVel.Sprites
{
    public class ProgressDot : IDisposable, IDownloadable
    {
        private readonly IGraphic _neutral;
        private readonly IGraphic _correct;
        private readonly IGraphic _correctOn2ndAttempt;
        private readonly IGraphic _incorrect;

        public ProgressDot(
            IGraphic neutral,
            IGraphic correct,
            IGraphic incorrect,
            IGraphic correctOn2ndAttempt)
        {
            _neutral = neutral;
            _correct = correct;
            _incorrect = incorrect;
            _correctOn2ndAttempt = correctOn2ndAttempt;
            // Starts neutral, but no graphic's visibility changes until Initialize or SetStatus
            // runs.
            ItemStatus = ProgressStatus.NEUTRAL;
        }

        public ProgressStatus ItemStatus { get; set; }

        /// <summary>
        /// Applies the current status first, then stacks all four graphics at (offset, 0), so
        /// whichever one is visible appears in the same place.
        /// </summary>
        public virtual void Initialize(double offset)
        {
            SetStatus(ItemStatus);
            var location = new Point(offset, 0);
            _neutral.Location = _correct.Location = _incorrect.Location = _correctOn2ndAttempt.Location = location;
        }

        public virtual void Show()
        {
            // Turns one graphic on and never hides the others, so callers must hide first, as
            // SetStatus does. A status not listed here shows nothing.
            switch (ItemStatus)
            {
                case ProgressStatus.CORRECT:
                    _correct.Visible = true;
                    break;
                case ProgressStatus.INCORRECT:
                    _incorrect.Visible = true;
                    break;
                case ProgressStatus.NEUTRAL:
                    _neutral.Visible = true;
                    break;
                case ProgressStatus.CORRECT_ON_2ND:
                    _correctOn2ndAttempt.Visible = true;
                    break;
            }
        }

        public virtual void Hide()
        {
            _correctOn2ndAttempt.Visible = _incorrect.Visible = _correct.Visible = _neutral.Visible = false;
        }

        public void SetStatus(ProgressStatus itemStatus)
        {
            // Hiding all four before showing keeps at most one visible when the status changes.
            ItemStatus = itemStatus;
            Hide();
            Show();
        }

        /// <summary>
        /// Width, Height, NaturalWidth and Location all come from the neutral graphic alone.
        /// </summary>
        public double Width
        {
            get { return _neutral.Width; }
        }

        public double NaturalWidth { get { return _neutral.NaturalWidth; } }
        public double Height { get { return _neutral.Height; } }

        public void Resize(double scaleFactor)
        {
            // Every state's graphic is scaled, so switching status keeps the same size.
            _neutral.Resize(scaleFactor);
            _correct.Resize(scaleFactor);
            _incorrect.Resize(scaleFactor);
            _correctOn2ndAttempt.Resize(scaleFactor);
        }

        public Point Location { get { return _neutral.Location; } }

        public void Dispose()
        {
            _neutral.Dispose();
            _correct.Dispose();
            _incorrect.Dispose();
            _correctOn2ndAttempt.Dispose();
        }

        /// <summary>
        /// True only when all four graphics have downloaded.
        /// </summary>
        public bool IsDownloaded {
            get
            {
                return _neutral.IsDownloaded &&
                    _correct.IsDownloaded &&
                    _incorrect.IsDownloaded &&
                    _correctOn2ndAttempt.IsDownloaded;
            }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader { get; private set; }
    }
}
