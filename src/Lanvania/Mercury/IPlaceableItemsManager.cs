/*
 * Tracks habitat placements by type: it answers availability, counts items being placed, handles
 * destroyed, sold or cleared items, and reports readiness.
 */
using SelvoVel;

namespace Lanvania.Mercury
{
    public interface IPlaceableItemsManager : IReady
    {
        bool PlacementsAvailable(JungleHabitat.PlaceableType placeableType);
        void PlaceableTypeUpdateRequested(JungleHabitat.PlaceableType placeableType);
        void DeleteAllPlacedItems();
        void Initialize();

        int NumberOfItemsBeingPlaced { get; }
        void ItemDestroyed(JungleHabitat.HabitatPlaceableItem item);
        void ItemSold(JungleHabitat.HabitatPlaceableItem item);
    }
}
