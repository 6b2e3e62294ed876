/*
 * Runs one glasses tile in the avatar customizer. Initialize caches the tile's Label, LockOverlay
 * and Graphic children and shows the item texture. A click either spends booster bits to buy the
 * item or equips an owned one through the injected glasses picker. UpdateButton repaints the tile
 * from the level-lock, bits-lock and owned flags. InjectPicker must run before any click, because
 * OnClick calls the picker directly. Every glasses change on the avatar data, and every downloaded
 * purchase record for this ID, triggers a refresh.
 */
using System.Linq;
using Uniject.Impl;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationGlassesButton : AvatarCustomizationButton
    {
        private AvatarGlassesPicker _glassesPicker;
        private RawImage _graphic;
        private Text _label;
        private Image _lockOverlay;

        public override void InjectPicker(AvatarCustomizationPicker picker)
        {
            // The `as` cast leaves the field null when the given picker is not an
            // AvatarGlassesPicker.
            _glassesPicker = picker as AvatarGlassesPicker;
        }

        public override void Initialize(ItemData data)
        {
            base.Initialize(data);

            // Any glasses change on the avatar reruns StudentDataUpdate for this tile. The handler
            // ignores which ID was set, so every glasses tile refreshes.
            _avatarData.GlassesSet += GlassesSet;

            // The prefab needs children named Label, LockOverlay and Graphic with these
            // components; Find returns null for a missing child.
            _label      = transform.Find("Label")       .GetComponent<Text>();
            _lockOverlay= transform.Find("LockOverlay") .GetComponent<Image>();
            _graphic    = transform.Find("Graphic")     .GetComponent<RawImage>();
            
            // With no texture the RawImage is hidden instead of being drawn without an image.
            if(_data.Texture == null) _graphic.enabled = false;
            else _graphic.texture = data.Texture;

            // A zero price counts as owned from the start, so a free item shows EQUIP rather than
            // FREE.
            if (_data.Price == 0) 
                _soldOut = true;

            
            StudentDataUpdate();
        }

        private void GlassesSet(object sender, IDEventArgs e)
        {
            StudentDataUpdate();
        }

        public override void OnClick()
        {
            // A purchase deducts _price booster bits, equips the item, records it under the
            // Glasses item type and marks it owned on this tile.
            if (Purchasable)
            {
                _studentData.RemoveBoosterBits(_price);
                _glassesPicker.Select(_data.ID);
                _purchaseManager.ItemPurchased(AvatarCustomizationItemType.Glasses.ToString(), _data.ID);
                _soldOut = true;
            }
            // This check is separate from the purchase block, so clicking an item that is already
            // owned equips it. A click that neither buys nor finds the item owned only refreshes
            // the tile.
            if(SoldOut)
                _glassesPicker.Select(_data.ID);

            StudentDataUpdate();
        }

        /// <summary>
        /// An ID missing from the downloaded records leaves _soldOut as it was, so a free item
        /// stays owned.
        /// </summary>
        protected override void OnDataDownloaded()
        {
            // check db for already purchased items
            if (_purchaseManager.CheckIfPurchased(AvatarCustomizationItemType.Glasses.ToString(), _data.ID))
            {
                _soldOut = true;
                StudentDataUpdate();
            }
        }
        
        protected override void UpdateButton()
        {
            // Returns without change while any child component is unset or destroyed; Unity's ==
            // treats destroyed objects as null.
            if (_lockOverlay == null || _graphic == null || _label == null || 
                _lockOverlay.gameObject == null || _graphic.gameObject == null || _label.gameObject == null)
                return;
            
            // The eight branches cover every combination of the three flags. Owned tiles read
            // EQUIP, the overlay follows only the level lock, and the silhouette tint marks a
            // level-locked item that is not owned.
            if (_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
                
            }
            else if (_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                _graphic.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                // For example, with _levelReq 5 the label reads "Level 5".
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }   
            else if (_levelLocked && !_boosterBitsLocked && !_soldOut)
            {
                _graphic.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && _soldOut)
            {
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked && !_soldOut)
            {
                // Affordability shows only as colour: a price of 150 reads "150" here in the
                // insufficient colour, and in the final branch in the sufficient colour.
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.InsufficientBitsTextColor.ToUnityColor();
            }
            else if(!_levelLocked && !_boosterBitsLocked && _soldOut)
            {
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = "EQUIP";
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else 
            {
                // All three flags are false: the item is unlocked, affordable and not yet owned.
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.SufficientBitsTextColor.ToUnityColor();
            }
        }
    }
}
