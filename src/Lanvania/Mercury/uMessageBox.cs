using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Shows a message letter by letter over its fill time, keeps it up for its display time and
    /// then clears it. Pausing holds the message where it is.
    /// </summary>
    public class uMessageBox : MonoBehaviour, IMessageBox
    {
        public Text MessageText;
        /// <summary>
        /// Shown while a tutorial runs. It may be left unset.
        /// </summary>
        public GameObject TutorialIndicator;

        private string _message;
        private float _fillTime;
        private float _displayTime;
        private float _elapsed;
        private bool _paused;

        public void ShowMessage(string message, float fillTime, float displayTime)
        {
            _message = message;
            _fillTime = fillTime;
            _displayTime = displayTime;
            _elapsed = 0;
            MessageText.text = string.Empty;
        }

        public void ShowTutorial(bool toggle)
        {
            if (TutorialIndicator != null)
                TutorialIndicator.SetActive(toggle);
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Unpause()
        {
            _paused = false;
        }

        public void Update()
        {
            if (_paused || _message == null)
                return;

            _elapsed += Time.deltaTime;

            if (_elapsed >= _fillTime + _displayTime)
            {
                MessageText.text = string.Empty;
                _message = null;
                return;
            }

            // A fill time of zero shows the whole message at once.
            int letters = _fillTime <= 0 ? _message.Length : System.Math.Min(_message.Length, (int)(_message.Length * _elapsed / _fillTime));
            MessageText.text = _message.Substring(0, letters);
        }
    }
}
