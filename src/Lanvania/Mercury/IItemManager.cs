using System.Collections.Generic;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Retrieves item data by ID, as a full list, or at random.
    /// </summary>
    public interface IItemManager
    {
        ItemData FetchData(int ID);
        List<ItemData> FetchAllData();
        ItemData FetchRandomData();
    }
}
