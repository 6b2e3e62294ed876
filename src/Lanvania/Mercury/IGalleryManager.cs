/*
 * Tracks the selected gallery item and purchased slots, signals selection and saves all items.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IGalleryManager
    {
        event Action OnItemSelected;

        int CurrentItemID { get; }
        int SlotsPurchased { get; }

        void SetItem(int id);
        void PurchaseSlot(int id);
        void SaveAllItems();
    }
}
