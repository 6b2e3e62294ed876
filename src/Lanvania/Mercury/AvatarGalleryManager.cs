using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Framework;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Keeps the avatars saved in the gallery's slots, numbered from 1, and how many slots the
    /// student has bought. The number of slots bought is saved under AvatarGallery and the saved
    /// avatars under AvatarData.
    /// </summary>
    public class AvatarGalleryManager : MonoBehaviour, IGalleryManager
    {
        [Inject]
        private IAvatarData _avatarData = null;
        [Inject]
        private IStudentDataProvider _studentDataProvider = null;

        private List<AvatarDataSerializable> _items = new List<AvatarDataSerializable>();

        public event Action OnItemSelected;

        public int CurrentItemID { get; private set; }

        public int SlotsPurchased { get; private set; }

        public void Start()
        {
            // Subscribed before the requests go out, so no reply is missed.
            _studentDataProvider.OnGetValueCompleted += DataReceived;
            _studentDataProvider.GetValueAsync(StudentDataKey.AvatarGallery.ToString());
            _studentDataProvider.GetValueAsync(StudentDataKey.AvatarData.ToString());
        }

        /// <summary>
        /// Makes the slot current and dresses the avatar in the look saved there; an empty slot
        /// leaves the avatar as it is.
        /// </summary>
        public void SetItem(int id)
        {
            CurrentItemID = id;

            if (id >= 1 && id <= _items.Count && _items[id - 1] != null)
                _avatarData.SetAvatar(new AvatarDataSerializable(_items[id - 1]));

            OnItemSelected.RaiseAction();
        }

        /// <summary>
        /// Slots are bought in order, so buying slot 3 means three slots are owned.
        /// </summary>
        public void PurchaseSlot(int id)
        {
            if (id > SlotsPurchased)
                SlotsPurchased = id;

            _studentDataProvider.SetValueAsync(StudentDataKey.AvatarGallery.ToString(), SlotsPurchased);
        }

        /// <summary>
        /// Puts the avatar's current look into the current slot and saves every slot.
        /// </summary>
        public void SaveAllItems()
        {
            if (CurrentItemID >= 1)
            {
                while (_items.Count < CurrentItemID)
                    _items.Add(null);

                _items[CurrentItemID - 1] = new AvatarDataSerializable(_avatarData.CurrentAvatarData);
            }

            _studentDataProvider.SetValueAsync(StudentDataKey.AvatarData.ToString(), _items);
        }

        private void DataReceived(object sender, StudentDataProviderEventArgs e)
        {
            if (!e.Success)
                return;

            if (e.Key == StudentDataKey.AvatarGallery.ToString())
            {
                SlotsPurchased = e.GetValue<int>();
            }
            else if (e.Key == StudentDataKey.AvatarData.ToString())
            {
                var items = e.GetValue<List<AvatarDataSerializable>>();
                if (items != null)
                    _items = items;
            }
        }
    }
}
