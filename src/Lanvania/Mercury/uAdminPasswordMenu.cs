using System;
using QuaviTix.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Asks for the admin password before the admin menu opens. Submit compares the typed text
    /// with Password, which is set on the scene object; the close button reports that the menu
    /// should close.
    /// </summary>
    public class uAdminPasswordMenu : MonoBehaviour, IAdminPasswordMenu
    {
        public event Action AdminPasswordIncorrect;
        public event Action AdminPasswordCorrect;
        public event Action AdminPasswordMenuCloseTriggered;

        public string Password;
        public Text PasswordText;
        public Button SubmitButton;
        public Button CloseButton;

        public void Start()
        {
            SubmitButton.onClick.AddListener(Submit);
            CloseButton.onClick.AddListener(() => AdminPasswordMenuCloseTriggered.RaiseAction());
        }

        public void Submit()
        {
            if (PasswordText.text == Password)
                AdminPasswordCorrect.RaiseAction();
            else
                AdminPasswordIncorrect.RaiseAction();
        }
    }
}
