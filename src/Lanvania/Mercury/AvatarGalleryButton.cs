/*
 * Gallery slot button built on the store button. A slot is usable once its id is within the
 * purchased slot count. A click either buys the slot, spending booster bits and saving, or loads
 * the slot's avatar, and UpdateButton then sets the label, colour, lock overlay and interactivity.
 * A static event lets a purchase on one button refresh every button that has been initialized.
 */
using System;
using QuaviTix.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Uniject.Impl;

namespace Lanvania.Mercury
{
    public class AvatarGalleryButton : uStoreButton
    {
        [Inject]
        private IGalleryManager _galleryManager = null;
        private int _id = 0;
        private Text _text = null;
        private RawImage _image = null;
        private Image _lockOverlay = null;

        private static event Action _slotPurchased;


        private bool SlotAvailable
        {
            // With SlotsPurchased at 2, ids up to and including 2 are available and any higher id
            // shows as locked.
            get { return _id <= _galleryManager.SlotsPurchased; }
        }

        public void InitializeButton(int id, int levelReq, Texture2D image, int price = 0)
        {
            base.Initialize();

            _slotPurchased += SlotPurchased;

            _id = id;
            _levelReq = levelReq;
            _price = price;

            // The label, image and overlay are found by child path, so the prefab needs these
            // children. UpdateButton does nothing until they are set.
            _text = _button.transform.Find("Label/Text").GetComponent<Text>();
            _image = _button.transform.Find("Image").GetComponent<RawImage>();
            _lockOverlay = transform.Find("LockOverlay").GetComponent<Image>();

            if (image != null) _image.texture = image;
            // A price of 0 marks the slot as already owned, so once it is available it shows LOAD
            // instead of a price.
            if (price == 0) _soldOut = true;

            StudentDataUpdate();
        }

        public void UpdateAvatarImage(Texture2D image)
        {
            _image.texture = image;
        }

        private void ApplyAvatar()
        {
            _galleryManager.SetItem(_id);
        }

        public override void OnClick()
        {
            // Buying does not load the avatar in the same click. The button switches to LOAD, and
            // a later click applies the avatar.
            if (Purchasable)
            {
                _soldOut = true;
                _studentData.RemoveBoosterBits(_price);
                _studentData.SaveChanges();
                _galleryManager.PurchaseSlot(_id);
                _slotPurchased.RaiseAction();
            }
            else if (SoldOut)
            {
                ApplyAvatar();
            }

            UpdateButton();
        }

        private void SlotPurchased()
        {
            UpdateButton();
        }

        protected override void UpdateButton()
        {
            if (_text == null || _lockOverlay == null || _image == null) { return; }

            // Checks run in priority order: slot availability, then ownership, then level lock,
            // then bit shortage. An unavailable slot therefore shows LOCKED even when it is owned.
            if (!SlotAvailable)
            {
                _text.text = "LOCKED";
                _text.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
                _lockOverlay.enabled = true;
                _button.interactable = false;
            }
            else if (_soldOut)
            {
                _text.text = "LOAD";
                _text.color = _colors.EquipTextColor.ToUnityColor();
                _lockOverlay.enabled = false;
                _button.interactable = true;
            }
            else if (_levelLocked)
            {
                _text.text = "Level " + _levelReq;
                _text.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
                _lockOverlay.enabled = true;
                _button.interactable = false;
            }
            else if (_boosterBitsLocked)
            {
                _text.text = _price.ToString();
                _text.color = _colors.InsufficientBitsTextColor.ToUnityColor();
                _lockOverlay.enabled = false;
                _button.interactable = false;
            }
            else
            {
                _text.text = _price.ToString();
                _text.color = _colors.SufficientBitsTextColor.ToUnityColor();
                _lockOverlay.enabled = false;
                _button.interactable = true;
            }
        }
    }
}
