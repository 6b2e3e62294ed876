/*
 * Disables the sellback nav button from Start, enables it when the event bus reports an item being
 * placed, and disables it again once all items are placed, the reverse of the store button's
 * handling. RequireComponent keeps the fetched uNavMenuButton present.
 */
using UnityEngine;
using Zenject;
using System;

namespace Lanvania.Mercury
{
    [RequireComponent(typeof(uNavMenuButton))]
    public class JungleHabitatSellBackButton : MonoBehaviour
    {
        [Inject]
        private IEventBus _eventBus;

        private uNavMenuButton _navMenuButton;

        public void Start()
        {
            _navMenuButton = GetComponent<uNavMenuButton>();
            _navMenuButton.DisableControl(false, true);

            _eventBus.OnItemBeingPlaced += ItemBeingPlaced;
            _eventBus.OnAllItemsPlaced += AllItemsPlaced;
        }

        void ItemBeingPlaced(object sender, PlaceableItemArgs e)
        {
            _navMenuButton.EnableControl();
        }

        void AllItemsPlaced(object sender, EventArgs e)
        {
            _navMenuButton.DisableControl(false, true);
        }
    }
}
