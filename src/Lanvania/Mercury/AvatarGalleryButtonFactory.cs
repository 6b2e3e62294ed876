/*
 * Creates gallery slot buttons. It instantiates the prefab through the injected instantiator, adds
 * an AvatarGalleryButton component, and parents it under ButtonParent. The returned button is not
 * yet initialized; InitializeButton gives it its id, price and image.
 */
using UnityEngine;
using Zenject;
using Lanvania.Mercury.Extensions;

namespace Lanvania.Mercury
{
    public class AvatarGalleryButtonFactory : MonoBehaviour, IGalleryButtonFactory
    {
        [Inject]
        private ValneRex.IInstantiator _instantiator = null;
        public GameObject GalleryButtonPrefab;
        public Transform ButtonParent;

        public AvatarGalleryButton Build()
        {
            var buttonGameObJect = _instantiator.Instantiate(GalleryButtonPrefab);
            var button = _instantiator.AddComponent<AvatarGalleryButton>(buttonGameObJect);

            buttonGameObJect.transform.ParentTo(ButtonParent);

            return button;
        }
    }
}
