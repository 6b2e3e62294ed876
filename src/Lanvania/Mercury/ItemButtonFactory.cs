using System.Collections.Generic;
using ValneRex;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Builds one store button per item of ItemManager under ButtonParent at Start. Subclasses add
    /// the button behaviour to each button built.
    /// </summary>
    public class ItemButtonFactory : MonoBehaviour
    {
        [Inject]
        protected IInstantiator _instantiator = null;

        public ItemManager ItemManager;
        public GameObject ButtonPrefab;
        public Transform ButtonParent;

        protected List<ItemData> items;
        /// <summary>
        /// The button built last.
        /// </summary>
        protected GameObject button;

        public void Start()
        {
            items = ItemManager.FetchAllData();
            BuildButtons();
        }

        protected virtual void BuildButtons()
        {
            foreach (var item in items)
            {
                BuildButton(item);
            }
        }

        protected virtual void BuildButton(ItemData item)
        {
            button = _instantiator.Instantiate(ButtonPrefab);
            button.transform.SetParent(ButtonParent, false);
        }
    }
}
