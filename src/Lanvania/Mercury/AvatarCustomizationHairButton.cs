/*
 * Runs one hair tile in the avatar customizer. Initialize caches the Label, LockOverlay and
 * Graphic children and shows the item sprite. A click buys the item with booster bits or equips it
 * through the injected hair picker. UpdateButton sets the overlay and label from the level-lock,
 * bits-lock and owned flags. Hair changes on the avatar data and downloaded purchase records both
 * trigger a refresh.
 */
using System.Linq;
using Uniject.Impl;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationHairButton : AvatarCustomizationButton
    {
        private AvatarHairPicker _hairPicker;
        private Image _graphic;
        private Text _label;
        private Image _lockOverlay;

        public override void InjectPicker(AvatarCustomizationPicker picker)
        {
            // The `as` cast leaves the field null unless an AvatarHairPicker is passed;
            // InjectPicker must run before OnClick.
            _hairPicker = picker as AvatarHairPicker;
        }

        public override void Initialize(ItemData data)
        {
            base.Initialize(data);

            // Every hair change reruns StudentDataUpdate on this tile, whatever ID was set.
            _avatarData.HairSet += HairSet;

            // Find returns null if the prefab lacks a child with the given name.
            _label      = transform.Find("Label")       .GetComponent<Text>();
            _lockOverlay= transform.Find("LockOverlay") .GetComponent<Image>();
            _graphic    = transform.Find("Graphic")     .GetComponent<Image>();

            // Unlike the RawImage tiles, this one uses a sprite, and UpdateButton never tints it.
            _graphic.sprite = _data.Sprite;

            // A free item is treated as owned at once, so it shows EQUIP.
            if (_data.Price == 0) _soldOut = true;

            
            StudentDataUpdate();
        }

        private void HairSet(object sender, IDEventArgs e)
        {
            StudentDataUpdate();
        }

        public override void OnClick()
        {
            // Purchase and equip are exclusive branches here. Buying deducts _price bits, equips
            // the item, records it under the Hair item type and marks it owned.
            if (Purchasable)
            {
                _studentData.RemoveBoosterBits(_price);
                _hairPicker.Select(_data.ID);
                _purchaseManager.ItemPurchased(AvatarCustomizationItemType.Hair.ToString(), _data.ID);
                _soldOut = true;
            }
            else if(SoldOut)
                _hairPicker.Select(_data.ID);

            StudentDataUpdate();
        }

        /// <summary>
        /// When downloaded data lists this hair ID as bought, the tile is marked owned and
        /// refreshed; otherwise nothing changes.
        /// </summary>
        protected override void OnDataDownloaded()
        {
            // check db for already purchased items
            if (_purchaseManager.CheckIfPurchased(AvatarCustomizationItemType.Hair.ToString(), _data.ID))
            {
                _soldOut = true;
                StudentDataUpdate();
            }
        }

        protected override void UpdateButton()
        {
            // Skips the repaint while a child component is unset or destroyed.
            if (_lockOverlay == null || _graphic == null || _label == null || 
                _lockOverlay.gameObject == null || _graphic.gameObject == null || _label.gameObject == null)
                return;
            
            // The eight branches cover every combination of the three flags. Only the overlay and
            // label change: owned tiles read EQUIP, and the overlay shows whenever the level lock
            // is set.
            if (_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                _lockOverlay.enabled = true;
                // An unowned, level-locked item shows its requirement, e.g. "Level 5".
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }   
            else if (_levelLocked && !_boosterBitsLocked && !_soldOut)
            {
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                _lockOverlay.enabled = false;
                // Unlocked but unaffordable: the price, e.g. "150", appears in the insufficient
                // colour.
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.InsufficientBitsTextColor.ToUnityColor();
            }
            else if(!_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else 
            {
                // All three flags are false: the price is shown in the sufficient colour.
                _lockOverlay.enabled = false;
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.SufficientBitsTextColor.ToUnityColor();
            }
        }
    }
}
