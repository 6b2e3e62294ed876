/*
 * Orders items by level requirement, then by price, then by name compared ordinally, all
 * ascending.
 */
using System.Collections.Generic;

namespace Lanvania.Mercury
{
    public class ItemSortByLevelThenPriceThenNameAscending : IComparer<ItemData>
    {
        public int Compare(ItemData a, ItemData b)
        {
            // A null on either side compares as equal to anything, so nulls are not moved to
            // either end.
            if (a == null || b == null) return 0;
            if (a == b) return 0;
            if (a.LevelReq < b.LevelReq) return -1;
            if (a.LevelReq > b.LevelReq) return 1;
            if (a.LevelReq == b.LevelReq)
            {
                if (a.Price < b.Price) return -1;
                if (a.Price > b.Price) return 1;
            }
            return string.CompareOrdinal(a.Name, b.Name);
        }
    }

}
