/*
 * Tracks which avatar customization item ids the student owns, grouped by item-type name, and
 * persists the whole map through the student data provider. The constructor seeds an empty list
 * for each item type and asks for the stored map. When that map arrives, StudentDataDownloaded
 * replaces the seeded one and notifies OnDataDownloaded listeners. Lookups and purchases read and
 * change the shared _purchases map, and each change writes the full map back.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationPurchaseManager : IPurchaseManager
    {
        

        private readonly IStudentDataProvider _studentDataProvider;

        private readonly IRandomFactory _randomFactory;

        private event Action _onDataDownloaded;
        /// <summary>
        /// A handler added after the download has finished is called once right away and is then
        /// subscribed, so it also runs on any later raise.
        /// </summary>
        public event Action OnDataDownloaded
        {
            add
            {
                if (_isDataDownloaded)
                    value();

                _onDataDownloaded += value;
            }
            remove { _onDataDownloaded -= value; }
        }

        private bool _isDataDownloaded;
        /// <summary>
        /// Maps an item-type name to the ids owned of that type; it is replaced wholesale when
        /// stored data arrives.
        /// </summary>
        private Dictionary<string, List<int>> _purchases;

        public AvatarCustomizationPurchaseManager(IStudentDataProvider studentDataProvider, IRandomFactory randomFactory)
        {
            _studentDataProvider = studentDataProvider;
            _randomFactory = randomFactory;
            _purchases = new Dictionary<string, List<int>>();
            // Casting 0 to count-1 gives one empty list per enum name when the enum's values run
            // upward from 0.
            int count = Enum.GetValues(typeof (AvatarCustomizationItemType)).Length;
            for (int i = 0; i < count; i++)
            {
                string temp = ((AvatarCustomizationItemType) i).ToString();
                _purchases.Add(temp, new List<int>());
            }
            // Subscribing before GetValueAsync means a completion raised during that call is still
            // handled.
            _studentDataProvider.OnGetValueCompleted += StudentDataDownloaded;

            _studentDataProvider.GetValueAsync(StudentDataKey.AvatarItems.ToString());
        }


        public bool CheckIfPurchased(string type, int id)
        {
            // An unknown type is added and the map persisted before the lookup, so even a read can
            // cause a write.
            if (!_purchases.ContainsKey(type))
            {
                _purchases.Add(type, new List<int>());
                _studentDataProvider.SetValueAsync(StudentDataKey.AvatarItems.ToString(), _purchases);
            }
            return _purchases[type].Contains(id) ;
        }

        public int GetRandomPurchase(string type)
        {
            if (!_purchases.ContainsKey(type))
            {
                _purchases.Add(type, new List<int>());
                _studentDataProvider.SetValueAsync(StudentDataKey.AvatarItems.ToString(), _purchases);
            }
            // -1 means nothing of this type is owned; callers fall back to defaults on it.
            if (_purchases[type].Count < 1)
                return -1;
            // For owned ids [3, 7, 9], a Next result of 1 returns 7.
            int index = (_randomFactory.Next(_purchases[type].Count));
            return _purchases[type][index];
        }

        private void StudentDataDownloaded(object sender, StudentDataProviderEventArgs e)
        {
            if (e.Success)
            {
                Dictionary<string, List<int>> items = e.GetValue<Dictionary<string, List<int>>>();
                // A null value keeps the seeded map; a non-null one replaces it, so types missing
                // from stored data are re-added lazily by the lookups above.
                if (items != null) _purchases = items;
                _isDataDownloaded = true;
                _onDataDownloaded.RaiseAction();
            }
        }

        public void MassPurchase(string type, List<int> ids)
        {
            // The type must already be a key or the indexer throws; ids already owned are skipped,
            // and the map is written once after the loop.
            for (int i = 0; i < ids.Count; i++)
            {
                if (!_purchases[type].Contains(ids[i]))
                    _purchases[type].Add(ids[i]);
            }
            _studentDataProvider.SetValueAsync(StudentDataKey.AvatarItems.ToString(), _purchases);
        }

        public void ItemPurchased(string type, int id)
        {
            // The map is written only when the id is new.
            if (!_purchases[type].Contains(id))
            {
                _purchases[type].Add(id);
                _studentDataProvider.SetValueAsync(StudentDataKey.AvatarItems.ToString(), _purchases);
            }
        }
    }
}
