/*
 * Marks a spot for one placeable type, tracks whether it is occupied, and controls its collider
 * and visibility.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IPlacementIndicator
    {
        void Hide();
        void Occupied();
        bool IsOccupied { get; }
        JungleHabitat.PlaceableType PlaceableType { get; }
        IPlacement Placement { get; }

        void UnOccupied();
        void PreserveCollider(bool preserveCollider);
        void EnableCollider();
    }
}
