/*
 * A menu button that calls Reset on the injected avatar customizer when pressed. It is enabled
 * when the customizer action activates and disabled when the gallery action activates.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationResetButton : uNavMenuButton
    {
        [Inject]
        private IAvatarCustomizer _avatarCustomizer;

        [Inject("CustomizerButton")]
        private ActivatableAction _customizerButton;
        
        [Inject("GalleryButton")]
        private ActivatableAction _galleryButton;
        
        public override void Start()
        {
            base.Start();
            
            // This listener relies on _button from the base class, so base.Start runs first.
            _button.onClick.AddListener(OnPress);
            _customizerButton.Activated += EnableControl;
            // The lambda is anonymous, so this subscription cannot be removed later.
            _galleryButton.Activated += () => DisableControl(false, true);
        }

        public void OnPress()
        {
            _avatarCustomizer.Reset();
        }
    }
}
