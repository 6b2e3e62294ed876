using System;
using ValneRex.Framework;

namespace SelvoVel
{
    /// <summary>
    /// The media download's view for Initial's caching step (DownloadMediaAction): it tells its
    /// progress in the log, the download's in steps of ten percent. A failure is logged and stays
    /// shown, holding the downloads, until the download shows the view again (its restart).
    /// </summary>
    public class DownloadMediaView : IDownloadMediaView
    {
        private readonly ILogger _logger;
        private int? _downloadProgress;
        private int? _loggedProgress;
        private string _helpText;
        private bool _showingError;

        public DownloadMediaView(ILogger logger)
        {
            _logger = logger;
        }

        public int? DownloadProgress
        {
            set { _downloadProgress = value; }
        }

        public int? ExtractionProgress
        {
            set
            {
                if (value.HasValue)
                {
                    _logger.InfoFormat("Media: unpacked {0}%", value.Value);
                }
            }
        }

        public string LastQueued
        {
            set { }
        }

        public bool IsShowingError
        {
            get { return _showingError; }
        }

        public string HelpText
        {
            get { return _helpText; }
            set
            {
                if (value != _helpText)
                {
                    _logger.Info("Media: " + value);
                }
                _helpText = value;
            }
        }

        public void Show()
        {
            _showingError = false;
            _logger.Info("Media: checking the media of the product");
        }

        public void ShowFailure(Action retryCallback, string message, string errorDetails = "")
        {
            _showingError = true;
            _logger.Error("Media: " + message + (string.IsNullOrEmpty(errorDetails) ? string.Empty : " " + errorDetails));
        }

        public void Hide()
        {
            _logger.Info("Media: all media are in the media cache");
        }

        public void Update()
        {
            // The download's progress is told each time it passes a tenth.
            var step = _downloadProgress / 10 * 10;
            if (step.HasValue && step != _loggedProgress)
            {
                _logger.InfoFormat("Media: downloaded {0}%", step.Value);
            }
            _loggedProgress = step;
        }
    }
}
