using System;
using QuaviTix.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A yes/no menu. ShowMenu shows it with a message; either answer hides it and raises its
    /// event.
    /// </summary>
    public class uConfirmMenu : MonoBehaviour, IConfirmMenu
    {
        public event Action YesPressed;
        public event Action NoPressed;

        public Text MessageText;
        public Button YesButton;
        public Button NoButton;
        public Text YesText;
        public Text NoText;

        public void Awake()
        {
            YesButton.onClick.AddListener(Yes);
            NoButton.onClick.AddListener(No);
        }

        /// <summary>
        /// Keeps the answer texts the menu already shows.
        /// </summary>
        public void ShowMenu(string message)
        {
            MessageText.text = message;
            gameObject.SetActive(true);
        }

        public void ShowMenu(string message, string confirmText, string declineText)
        {
            YesText.text = confirmText;
            NoText.text = declineText;
            ShowMenu(message);
        }

        private void Yes()
        {
            gameObject.SetActive(false);
            YesPressed.RaiseAction();
        }

        private void No()
        {
            gameObject.SetActive(false);
            NoPressed.RaiseAction();
        }
    }
}
