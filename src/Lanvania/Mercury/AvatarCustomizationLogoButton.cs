/*
 * Runs one logo tile in the avatar customizer. Initialize caches the Label, LockOverlay and
 * Graphic children and puts the item texture on the RawImage. A click buys the item with booster
 * bits or equips it via the injected logo picker. UpdateButton tints the logo and sets the overlay
 * and label from the level-lock, bits-lock and owned flags. Logo changes on the avatar data and
 * downloaded purchase records both cause a refresh.
 */
using System.Linq;
using Uniject.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationLogoButton : AvatarCustomizationButton
    {
        private AvatarLogoPicker _logoPicker;
        private RawImage _logo;
        private Text _label;
        private Image _lockOverlay;

        public override void InjectPicker(AvatarCustomizationPicker picker)
        {
            // The `as` cast yields null for any picker that is not an AvatarLogoPicker, and
            // OnClick needs a valid one.
            _logoPicker = picker as AvatarLogoPicker;
        }

        public override void Initialize(ItemData data)
        {
            base.Initialize(data);

            // Any logo change on the avatar refreshes this tile, regardless of the ID.
            _avatarData.LogoSet += LogoSet;

            // Find returns null if the prefab lacks a child with the given name.
            _label      = transform.Find("Label")       .GetComponent<Text>();
            _lockOverlay= transform.Find("LockOverlay") .GetComponent<Image>();
            _logo       = transform.Find("Graphic")     .GetComponent<RawImage>();
            
            // A missing texture hides the RawImage rather than drawing it empty.
            if(data.Texture == null) _logo.enabled = false;
            else _logo.texture = _data.Texture;

            // A zero price marks the item owned, so it starts with the EQUIP label.
            if (_data.Price == 0) _soldOut = true;
            
            StudentDataUpdate();
        }

        private void LogoSet(object sender, IDEventArgs e)
        {
            StudentDataUpdate();
        }

        public override void OnClick()
        {
            // Buying deducts _price bits, equips the logo, records it under the Logo item type and
            // marks the tile owned.
            if (Purchasable)
            {
                _studentData.RemoveBoosterBits(_price);
                _logoPicker.Select(_data.ID);
                _purchaseManager.ItemPurchased(AvatarCustomizationItemType.Logo.ToString(), _data.ID);
                _soldOut = true;
            }
            // This runs after the purchase block, not as an else, so an item that is already owned
            // is equipped on click.
            if (SoldOut)
                _logoPicker.Select(_data.ID);

            StudentDataUpdate();
        }

        /// <summary>
        /// Downloaded purchase data that lists this logo ID marks the tile owned and refreshes it.
        /// </summary>
        protected override void OnDataDownloaded()
        {
            // check db for already purchased items
            if (_purchaseManager.CheckIfPurchased(AvatarCustomizationItemType.Logo.ToString(), _data.ID))
            {
                _soldOut = true;
                StudentDataUpdate();
            }
        }
        
        protected override void UpdateButton()
        {
            // No repaint happens while a child component is unset or destroyed.
            if (_lockOverlay == null || _logo == null || _label == null || 
                _lockOverlay.gameObject == null || _logo.gameObject == null || _label.gameObject == null)
                return;
            
            // The eight branches cover every combination of the three flags. Owned tiles keep the
            // default tint and read EQUIP; the overlay tracks only the level lock.
            if (_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _logo.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
                
            }
            else if (_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                // Not owned and level-locked: the silhouette tint hides the logo and the label
                // gives the level, e.g. "Level 5".
                _logo.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _logo.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }   
            else if (_levelLocked && !_boosterBitsLocked && !_soldOut)
            {
                _logo.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _logo.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                _logo.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                // Unlocked but unaffordable: the label shows "FREE" or the price, e.g. "150", in
                // the insufficient colour.
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.InsufficientBitsTextColor.ToUnityColor();
            }
            else if(!_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _logo.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else 
            {
                // All flags are false: the item is available to buy, and the price is shown in the
                // sufficient colour.
                _logo.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.SufficientBitsTextColor.ToUnityColor();
            }
        }
    }
}
