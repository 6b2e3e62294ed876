/*
 * Replaces the avatar's hair model whenever avatar data announces a new hair ID. The new prefab
 * instance takes the old hair's transform, or is parented to this object when there was no hair.
 * The old object is then destroyed and HairObject points to the new one, or to null when the item
 * has no prefab, so that item leaves the avatar bald.
 */
using UnityEngine;
using Zenject;
using Lanvania.Mercury.Extensions;

namespace Lanvania.Mercury
{
    public class AvatarHair : MonoBehaviour
    {
        [Inject]
        private ValneRex.IInstantiator _instantiator;

        [Inject]
        private IAvatarData _avatarData;

        [Inject("Hair")]
        private IItemManager _hairItemManager;

        public GameObject HairObject;

        public void Start()
        {
            _avatarData.HairSet += SetHair;
        }

        private void SetHair(object sender, IDEventArgs e)
        {
            var hairData = _hairItemManager.FetchData(e.ID);
            
            GameObject newHair = null;
            if (hairData.Prefab != null)
            {
                newHair = _instantiator.Instantiate(hairData.Prefab);

                if (HairObject == null)
                    newHair.transform.ParentTo(transform);
                else 
                    newHair.transform.Copy(HairObject.transform);
            }

            // Destruction comes after the transform copy above, so the old placement is read
            // before the object goes away.
            if (HairObject != null)
                _instantiator.Destroy(HairObject);

            HairObject = newHair;
        }
    }
}
