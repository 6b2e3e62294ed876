using System;
using QuaviTix.Extensions;
using ValneRex.Manager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// The scene's pause button: a press pauses the scene and shows the pause screen, whose
    /// Continue resumes it.
    /// </summary>
    public class uPauseButton : MonoBehaviour, IPauseButton
    {
        [Inject]
        private IPauseScreen _pauseScreen = null;
        [Inject]
        private IPauseableManager _pauseableManager = null;

        public event Action PauseButtonPressed;

        public void Start()
        {
            GetComponent<Button>().onClick.AddListener(Pause);
            _pauseScreen.ContinuePressed += PauseScreenContinuePressed;
        }

        private void Pause()
        {
            _pauseableManager.Pause();
            PauseButtonPressed.RaiseAction();
            _pauseScreen.Show(PauseScreenMode.Pause);
        }

        private void PauseScreenContinuePressed(object sender, PauseScreenClickedEventArgs e)
        {
            _pauseableManager.Unpause();
        }
    }
}
