/*
 * Builds habitat placeable items of a given type and transform for a manager, builds bananapults
 * from a prefab name, and sets up existing items.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IPlaceableItemFactory
    {
        JungleHabitat.HabitatPlaceableItem Create(IPlaceableItemsManager placeableItemsManager, JungleHabitat.PlaceableType placeableType, Vector3 position, Quaternion rotation, Vector3 scale);

        JungleHabitat.Bananapult CreateBananapult(string itemPrefabName);

        void SetupPlaceableItem(JungleHabitat.HabitatPlaceableItem item);
    }
}
