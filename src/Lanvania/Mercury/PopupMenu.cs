/*
 * Shows a message popup with one or two buttons that slides in and out through the required tween
 * component. Start caches the child text and button references, so ShowMessage only works after
 * Start has run. Pressing a button tweens the popup out and then calls the callback stored for
 * that button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Uniject.Impl;
using Lanvania.Mercury;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Requiring the tween component guarantees that GetComponent in Start finds one.
    /// </summary>
    [RequireComponent(typeof(TweenableRectTransformPosition))]
    public class PopupMenu : MonoBehaviour, IPopupMenu
    {
        [Inject]
        private IColors _colors;
        private Text _messageText;
        private Button _button1;
        private Button _button2;
        private Text _button1Text;
        private Text _button2Text;
        private System.Action _callback1;
        private System.Action _callback2;

        private TweenableRectTransformPosition _tween;
        private bool _isOpen;

        /// <summary>
        /// Expects children named Message, Button1 and Button2, each button having a Text child; a
        /// missing child makes these lookups fail.
        /// </summary>
        public void Start()
        {
            _messageText = transform.Find("Message").GetComponent<Text>();

            var button1 = transform.Find("Button1").gameObject;
            var button2 = transform.Find("Button2").gameObject;
            _button1 = button1.GetComponent<Button>();
            _button2 = button2.GetComponent<Button>();
            _button1.onClick.AddListener(Callback1);
            _button2.onClick.AddListener(Callback2);

            _button1Text = button1.transform.Find("Text").GetComponent<Text>();
            _button2Text = button2.transform.Find("Text").GetComponent<Text>();

            _tween = GetComponent<TweenableRectTransformPosition>();
        }

        public void ShowMessage(string message, string button1, Action callback1, string button2 = null, Action callback2 = null)
        {
            _messageText.text = message;
            _button1Text.text = button1;

            _callback1 = callback1;

            // Two buttons colour the first label with the "no" colour and show the second button;
            // one button uses the "yes" colour and hides the second.
            if (button2 != null)
            {
                _button2Text.text = button2;
                _button1Text.color = _colors.PopupMenuNoColor.ToUnityColor();
                _callback2 = callback2; 
                _button2.gameObject.SetActive(true);
            }
            else
            {
                _button1Text.color = _colors.PopupMenuYesColor.ToUnityColor();
                _button2.gameObject.SetActive(false);
            }

            _tween.TweenIn();
        }

        private void Callback1()
        {
            // The popup starts closing before the callback runs; when the callback is null, the
            // press only closes the popup.
            _tween.TweenOut();

            if (_callback1 != null)
                _callback1();
        }

        private void Callback2()
        {
            _tween.TweenOut();

            if (_callback2 != null)
                _callback2();
        }
    }
}
