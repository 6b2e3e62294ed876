/*
 * Gathers the saved state of a habitat: one placement per placeable item, followed by the misfit
 * toy placements, plus whether the bananapult was bought.
 */
using Lanvania.Mercury.JungleHabitat;
using System.Collections.Generic;

namespace Lanvania.Mercury
{
    public class PlacementsContainer
    {
        public List<PlacementSerializable> Placements { get; set; }
        public PlacementsContainer()
        {

        }
        public PlacementsContainer(HabitatPlaceableItem[] placeableItems, bool bananapultPurchased, PlacementSerializable[] misfitToys)
        {
            // Capacity is the combined count; for example, 3 items and 2 toys reserve 5 entries.
            // Both arrays must be non-null.
            Placements = new List<PlacementSerializable>(placeableItems.Length + misfitToys.Length);
            
            for (int i = 0; i < placeableItems.Length; i++)
            {
                // The placeable type's name is used as both the prefab name and the type string.
                Placements.Add(new PlacementSerializable(placeableItems[i].PlaceableType.ToString(), placeableItems[i].PlaceableType.ToString(), placeableItems[i].GameObject.transform));
            }

            // i continues past the items, so i - placeableItems.Length indexes the toys from 0.
            // The toy objects are added by reference.
            for (int i = placeableItems.Length; i < (placeableItems.Length + misfitToys.Length); i++)
            {
                Placements.Add(misfitToys[i - placeableItems.Length]);
            }
            
            //Bannapult
            BananapultPurchased = bananapultPurchased;
        }

        public bool BananapultPurchased { get; set; }
    }
}
