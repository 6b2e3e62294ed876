/*
 * Applies the texture of the announced logo item to the material's _MainTex property. When no
 * material is assigned, nothing changes, though the item data is still fetched.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class AvatarLogo : MonoBehaviour
    {
        private const string LOGO_TEXTURE = "_MainTex";

        [Inject]
        private IAvatarData _avatarData;
        
        [Inject("Logo")]
        private IItemManager _logoItemManager;

        public Material Material;

        public void Start()
        {
            _avatarData.LogoSet += SetLogo;
        }

        private void SetLogo(object sender, IDEventArgs e)
        {
            var logoData = _logoItemManager.FetchData(e.ID);

            if (Material != null)
                Material.SetTexture(LOGO_TEXTURE, logoData.Texture);
        }
    }
}
