/*
 * Runs one pattern tile whose PatternType decides whether it follows shirt or pants patterns.
 * Initialize caches the Label, LockOverlay and Graphic children and shows the pattern texture. A
 * click buys the pattern with booster bits or equips it through the injected picker. UpdateButton
 * tints the pattern and sets the overlay and label from the level-lock, bits-lock and owned flags.
 */
using System.Linq;
using Uniject.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationPatternButton : AvatarCustomizationButton
    {
        /// <summary>
        /// A public field, so it is set from outside; it selects which of the two pattern events
        /// refresh this tile.
        /// </summary>
        public PatternType PatternType;
        
        private AvatarCustomizationPicker _picker;
        private RawImage _pattern;
        
        private Text _label;

        private Image _lockOverlay;

        public override void InjectPicker(AvatarCustomizationPicker picker)
        {
            // The picker is kept uncast, so one tile class serves both shirt and pants pickers.
            _picker = picker;
        }

        public override void Initialize(ItemData data)
        {
            base.Initialize(data);

            // Both events are subscribed; each handler filters by PatternType, so a tile refreshes
            // only for its own garment.
            _avatarData.ShirtPatternSet += ShirtPatternSet;
            _avatarData.PantsPatternSet += PantsPatternSet;

            // Find returns null if the prefab lacks a child with the given name.
            _label      = transform.Find("Label")       .GetComponent<Text>();
            _lockOverlay= transform.Find("LockOverlay") .GetComponent<Image>();
            _pattern    = transform.Find("Graphic")     .GetComponent<RawImage>();
            
            // A missing texture hides the RawImage instead of drawing it empty.
            if(_data.Texture == null)
                _pattern.enabled = false;
            
            else _pattern.texture = _data.Texture;

            // A free pattern counts as owned at once and shows EQUIP.
            if (_data.Price == 0) _soldOut = true;
            
            StudentDataUpdate();
        }
        
        private void ShirtPatternSet(object sender, IDEventArgs e)
        {
            // A shirt pattern change refreshes only tiles set to PatternType.Shirt.
            if(PatternType == PatternType.Shirt)
                StudentDataUpdate();
        }
        
        private void PantsPatternSet(object sender, IDEventArgs e)
        {
            // A pants pattern change refreshes only tiles set to PatternType.Pants.
            if(PatternType == PatternType.Pants)
                StudentDataUpdate();
        }

        public override void OnClick()
        {
            // Buying deducts _price bits, equips the pattern, records it under the Pattern item
            // type whatever the PatternType, and marks it owned.
            if (Purchasable)
            {
                _studentData.RemoveBoosterBits(_price);
                _picker.Select(_data.ID);
                _purchaseManager.ItemPurchased(AvatarCustomizationItemType.Pattern.ToString(), _data.ID);
                _soldOut = true;
            }

            // This is a separate check, so a pattern that is already owned is equipped on click.
            if (SoldOut)
                _picker.Select(_data.ID);

            StudentDataUpdate();
        }

        /// <summary>
        /// Ownership lookup uses the Pattern type and the ID only, so a pattern bought on one
        /// garment is marked owned on every tile with that ID.
        /// </summary>
        protected override void OnDataDownloaded()
        {
            // check db for already purchased items
            if (_purchaseManager.CheckIfPurchased(AvatarCustomizationItemType.Pattern.ToString(), _data.ID))
            {
                _soldOut = true;
                StudentDataUpdate();
            }
        }
        
        protected override void UpdateButton()
        {
            // The repaint is skipped while any child component is unset or destroyed.
            if (_lockOverlay == null || _pattern == null || _label == null || 
                _lockOverlay.gameObject == null || _pattern.gameObject == null || _label.gameObject == null)
                return;
            
            // The eight branches cover every combination of the three flags. Owned tiles read
            // EQUIP with the default tint, and the overlay follows only the level lock.
            if (_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _pattern.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
                
            }
            else if (_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                // Level-locked and not owned: the silhouette tint hides the pattern and the label
                // shows e.g. "Level 5".
                _pattern.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _pattern.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }   
            else if (_levelLocked && !_boosterBitsLocked && !_soldOut)
            {
                _pattern.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _pattern.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                _pattern.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                // Unlocked but unaffordable: the price, e.g. "150", appears in the insufficient
                // colour.
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.InsufficientBitsTextColor.ToUnityColor();
            }
            else if(!_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _pattern.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else 
            {
                // All three flags are false: the pattern is buyable, and its price is shown in the
                // sufficient colour.
                _pattern.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.SufficientBitsTextColor.ToUnityColor();
            }
        }
    }
}
