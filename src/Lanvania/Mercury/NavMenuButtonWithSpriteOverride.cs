/*
 * Nav menu button that can show an alternate sprite. SpriteOverride(true) sets StateBSprite as the
 * graphic's overrideSprite, and false clears the override so the base sprite shows again.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class NavMenuButtonWithSpriteOverride : uNavMenuButton
    {
        [HideInInspector]
        public bool SpriteChanges;
        [HideInInspector]
        public Sprite StateASprite;
        [HideInInspector]
        public Sprite StateBSprite;

        public NavMenuButtonWithSpriteOverride() : base()
        {
        }

        public void SpriteOverride(bool overrideSprite)
        {
            _graphic.overrideSprite = overrideSprite ? StateBSprite : null;
        }

        public enum MazelCoasterNavMenuButtonState { A, B }
    }
}
