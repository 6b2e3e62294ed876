/*
 * Event data holding the index of a picked-up item, set at construction.
 */
using System;

namespace ValneRex.Components
{
    public class ItemPickedUpArgs : EventArgs
    {
        public int ItemIndex;


        public ItemPickedUpArgs(int itemIndex)
        {
            ItemIndex = itemIndex;
        }
    }
}
