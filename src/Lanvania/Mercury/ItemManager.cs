/*
 * Serves item data from the public Items list. Lookups by ID and random picks use a dictionary and
 * a key list built once on first use, so later changes to Items are not seen by them, and
 * duplicate IDs make Dictionary.Add throw. FetchAllData sorts Items in place once with
 * ItemSortByLevelThenPriceThenNameAscending and returns the live list.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex;
using ValneRex.Factory;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
	public class ItemManager : MonoBehaviour, IItemManager
	{
		public List<ItemData> Items = new List<ItemData>();
		private Dictionary<int, ItemData> _itemDict = new Dictionary<int, ItemData>();
		private List<int> _keyList = new List<int>();
		private bool _sorted;
		private bool _cached;

		[Inject]
		private IRandomFactory _randomFactory;
		
		public ItemData FetchData(int id)
		{
			CacheItems();

			ItemData item;
			if (!_itemDict.TryGetValue(id, out item))
				return null;

			return item;
		}

		public List<ItemData> FetchAllData()
		{
			SortData();
			return Items;
		}

		private void SortData()
		{
			if (_sorted)
				return;

			var sortFunc = new ItemSortByLevelThenPriceThenNameAscending();
			Items.Sort(sortFunc);
			_sorted = true;
		}

		public ItemData FetchRandomData()
		{
			CacheItems();

			// The key list keeps the order of Items, so each index maps to exactly one ID.
			int index = _randomFactory.Next(_keyList.Count);
			int key = _keyList[index];
			return _itemDict[key];
		}

		private void CacheItems()
		{
			if (_cached)
				return;

			for (int i = 0; i < Items.Count; i++)
			{
				_itemDict.Add(Items[i].ID, Items[i]);
				_keyList.Add(Items[i].ID);
			}

			_cached = true;
		}
	}
}
