using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Store button for one avatar item. Initialize takes the item's price and level requirement;
    /// OnDataDownloaded runs once the student's purchases are known, so owned items can show as
    /// owned.
    /// </summary>
    public abstract class AvatarCustomizationButton : uStoreButton
    {
        [Inject]
        protected IAvatarData _avatarData = null;
        [Inject]
        protected IPurchaseManager _purchaseManager = null;

        protected ItemData _data;

        /// <summary>
        /// Hands the button the picker its clicks select through.
        /// </summary>
        public abstract void InjectPicker(AvatarCustomizationPicker picker);

        public virtual void Initialize(ItemData data)
        {
            _data = data;
            _price = data.Price;
            _levelReq = data.LevelReq;

            Initialize();

            // Runs at once when the purchases have already downloaded.
            _purchaseManager.OnDataDownloaded += OnDataDownloaded;
        }

        protected virtual void OnDataDownloaded()
        {
        }
    }
}
