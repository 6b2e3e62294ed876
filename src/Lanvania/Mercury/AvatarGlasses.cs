/*
 * Swaps the avatar's glasses model whenever avatar data announces a new glasses ID. The handler
 * fetches the item's data and instantiates its prefab if there is one. It places the new object at
 * the old glasses' transform, or under this object when there are no old glasses. It then destroys
 * the old glasses and stores the new object in GlassesObject. An item with no prefab simply
 * removes the current glasses.
 */
using UnityEngine;
using Zenject;
using Lanvania.Mercury.Extensions;

namespace Lanvania.Mercury
{
    public class AvatarGlasses : MonoBehaviour
    {
        [Inject]
        private ValneRex.IInstantiator _instantiator;

        [Inject]
        private IAvatarData _avatarData;

        [Inject("Glasses")]
        private IItemManager _glassesItemManager;

        public GameObject GlassesObject;

        public void Start()
        {
            _avatarData.GlassesSet += SetGlasses;
        }

        private void SetGlasses(object sender, IDEventArgs e)
        {
            var glassesData = _glassesItemManager.FetchData(e.ID);

            GameObject newGlasses = null;
            if (glassesData.Prefab != null)
            {
                newGlasses = _instantiator.Instantiate(glassesData.Prefab);

                // The new glasses take the old object's transform, which is still readable here
                // because the old object is destroyed only below.
                if (GlassesObject == null)
                    newGlasses.transform.ParentTo(transform);
                else
                    newGlasses.transform.Copy(GlassesObject.transform);
            }

            if (GlassesObject != null)
                _instantiator.Destroy(GlassesObject);

            GlassesObject = newGlasses;
        }
    }
}
