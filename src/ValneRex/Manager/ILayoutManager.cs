/*
 * Keeps a list of sprites that callers add and remove. It updates them, can force a z-order
 * refresh, deactivates all text inputs and disposes videos.
 */
using System.Collections.Generic;

using ValneRex.Enum;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace ValneRex.Manager
{
    public interface ILayoutManager
    {
        List<ISprite> Sprites { get; }

        void AddSprite(ISprite sprite);

        void UpdateSprites();

        void ForceUpdateSpriteZOrder();

        void RemoveSprite(ISprite sprite);

        void DeactivateAllTextInputs();

        void DisposeVideos();
    }
}
