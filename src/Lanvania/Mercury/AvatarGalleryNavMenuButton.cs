/*
 * Nav menu button that is disabled whenever the gallery button activates and enabled whenever the
 * customizer button activates, the reverse of the customizer nav menu button.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class AvatarGalleryNavMenuButton : uNavMenuButton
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
            DisableControl(false, true);
        }

        private void CustomizerButtonPressed()
        {
            EnableControl();
        }
    }
}
