/*
 * Enables the pants thickness tab when the avatar's pants type is set to Pants, and disables it
 * for Shorts or Leggings.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class PantsThicknessCustomizerTab : uCustomizerTab
    {
        [Inject]
        private IAvatarData _avatarData = null;

        public override void Start()
        {
            _avatarData.PantsTypeSet += PantsTypeSet;
            base.Start();
        }

        private void PantsTypeSet(object sender, IDEventArgs e)
        {
            var itemID = (PantsType)e.ID;

            // The event ID is cast directly to PantsType. Any value outside these three cases
            // leaves the tab as it was.
            switch (itemID)
            {
                case PantsType.Pants:
                    Enable();
                    break;
                case PantsType.Shorts:
                    Disable();
                    break;
                case PantsType.Leggings:
                    Disable();
                    break;
            }
        }
    }
}
