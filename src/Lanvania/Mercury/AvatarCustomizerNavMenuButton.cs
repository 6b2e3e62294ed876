/*
 * Nav menu button that is enabled whenever the gallery button activates and disabled whenever the
 * customizer button activates, the reverse of the gallery nav menu button.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class AvatarCustomizerNavMenuButton : uNavMenuButton
    {
        [Inject("GalleryButton")]
        private ActivatableAction _galleryButton = null;
        [Inject("CustomizerButton")]
        private ActivatableAction _customizerButton = null;

        public override void Start() //NOTE: This must be named Start
        {
            base.Start();
            // Until either button first activates, the button keeps whatever state base.Start left
            // it in.
            _galleryButton.Activated += GalleryButtonPressed;
            _customizerButton.Activated += CustomizerButtonPressed;
        }

        private void GalleryButtonPressed()
        {
            EnableControl();
        }

        private void CustomizerButtonPressed()
        {
            DisableControl(false, true);
        }
    }
}
