using System;
using System.Collections.Generic;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Records purchases keyed by a type string and numeric ID, singly or in bulk, answers lookups,
    /// and signals when data has downloaded.
    /// </summary>
    public interface IPurchaseManager
    {
        event Action OnDataDownloaded;

        void MassPurchase(string type, List<int> ids);
        void ItemPurchased(string type, int id);
        bool CheckIfPurchased(string type, int id);
        int GetRandomPurchase(string type);
    }
}
