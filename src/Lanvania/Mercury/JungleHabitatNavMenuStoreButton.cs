/*
 * Disables the sibling uNavMenuButton while an item is being placed or when the "Sellback"
 * button's action activates. It re-enables the button once all items are placed, or when the
 * "Sellback" confirm menu gets yes or no. Subscriptions happen in Start, after field injection.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class JungleHabitatNavMenuStoreButton : MonoBehaviour
    {
        private uNavMenuButton _navMenuButton;

        [Inject]
        private IEventBus _eventBus;

        [Inject("Sellback")]
        private IConfirmMenu _confirmMenu;

        [Inject("Sellback")]
        private ActivatableAction _sellBackButtonAction;

        public void Start()
        {
            _navMenuButton = GetComponent<uNavMenuButton>();

            _confirmMenu.YesPressed += _navMenuButton.EnableControl;
            _confirmMenu.NoPressed += _navMenuButton.EnableControl;

            _eventBus.OnItemBeingPlaced += (s, e) => { _navMenuButton.DisableControl(false, true); };

            _eventBus.OnAllItemsPlaced += (s, e) => { _navMenuButton.EnableControl(); };

            _sellBackButtonAction.Activated += () => { _navMenuButton.DisableControl(false, true); };
        }
    }
}
