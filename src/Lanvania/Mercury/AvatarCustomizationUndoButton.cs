/*
 * Keeps the undo button enabled only while the avatar customizer's HistoryCount is above one. It
 * rechecks when the history changes or the customizer button activates, is disabled when the
 * gallery button activates, and calls Undo when pressed.
 */
using Zenject;
using UnityEngine;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationUndoButton : uNavMenuButton
    {
        [Inject]
        private IAvatarCustomizer _avatarCustomizer = null;
        [Inject("CustomizerButton")]
        private ActivatableAction _customizerButton = null;
        [Inject("GalleryButton")]
        private ActivatableAction _galleryButton = null;

        public override void Start() //NOTE: This must be named Start
        {
            base.Start();

            _button.onClick.AddListener(OnPress);

            _avatarCustomizer.HistoryChanged += CheckHistoryCount;
            _customizerButton.Activated += CheckHistoryCount;
            _galleryButton.Activated += () => { DisableControl(false, true); };

            CheckHistoryCount();
        }

        public void OnPress()
        {
            _avatarCustomizer.Undo();
        }

        private void CheckHistoryCount()
        {
            // A count of 1 or less disables the button; a count of 2 enables it.
            if (_avatarCustomizer.HistoryCount <= 1) DisableControl(false, true);
            else EnableControl();
        }
    }
}
