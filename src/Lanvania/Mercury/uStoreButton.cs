using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Base of the store buttons. It keeps an item's price and level requirement, works out from
    /// the student's level and booster bits whether the item is locked, and leaves the drawing to
    /// UpdateButton and the click to OnClick.
    /// </summary>
    public abstract class uStoreButton : MonoBehaviour
    {
        [Inject]
        protected IStudentData _studentData = null;
        [Inject]
        protected IColors _colors = null;

        protected Button _button;
        protected int _price;
        protected int _levelReq;
        protected bool _soldOut;
        protected bool _levelLocked;
        protected bool _boosterBitsLocked;

        /// <summary>
        /// Buyable when not yet owned and neither the level requirement nor the points balance
        /// locks the item.
        /// </summary>
        public virtual bool Purchasable
        {
            get { return !_soldOut && !_levelLocked && !_boosterBitsLocked; }
        }

        public bool SoldOut
        {
            get { return _soldOut; }
        }

        /// <summary>
        /// Finds the Button on this object or below it, sends its clicks to OnClick and redraws
        /// whenever the student's booster bits change.
        /// </summary>
        public void Initialize()
        {
            _button = GetComponentInChildren<Button>();
            _button.onClick.AddListener(OnClick);
            _studentData.OnBoosterBitsChanged += StudentDataUpdate;
        }

        /// <summary>
        /// Locks the item by level when the student's level is below the requirement and by points
        /// when the balance is below the price, then redraws.
        /// </summary>
        protected void StudentDataUpdate()
        {
            _levelLocked = _studentData.Level < _levelReq;
            _boosterBitsLocked = _studentData.BoosterBits < _price;
            UpdateButton();
        }

        public abstract void OnClick();

        protected abstract void UpdateButton();
    }
}
