/*
 * Shows the hat colour tab only for hair items that are hats. On each HairSet it fetches the item
 * by id and enables the tab if the item's prefab exists and is tagged "Hat"; otherwise it disables
 * the tab.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class HatColorCustomizerTab : uCustomizerTab
    {
        [Inject]
        private IAvatarData _avatarData = null;
        [Inject("Hair")]
        private IItemManager _hairItemManager = null;

        public override void Start()
        {
            _avatarData.HairSet += HairSet;
            base.Start();
        }

        private void HairSet(object sender, IDEventArgs e)
        {
            var item = _hairItemManager.FetchData(e.ID);

            if (item.Prefab == null || !item.Prefab.CompareTag("Hat"))
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
    }
}
