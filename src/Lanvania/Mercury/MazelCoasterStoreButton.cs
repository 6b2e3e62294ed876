/*
 * Store entry for one purchasable track piece. InitializeButton copies the price, level
 * requirement, sprite and prefab from the item data, finds the child widgets and subscribes to
 * pause events. A click while neither lock applies deducts booster bits, instantiates the prefab,
 * hands its ITrackPiece to the track manager and closes the store node. UpdateButton redraws the
 * tint, lock overlay and label from the two inherited lock flags.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Uniject.Impl;
using ValneRex;
using ValneRex.Manager;

namespace Lanvania.Mercury
{
    public class MazelCoasterStoreButton : uStoreButton
    {
        [InjectAttribute("Store")]
        private IUITreeNode _storeTreeNode;
        [InjectAttribute]
        private ITrackManager _trackManager;
        [InjectAttribute]
        private IInstantiator _instantiator;
        [InjectAttribute]
        private IPauseScreen _pauseScreen;
        [InjectAttribute]
        private IPauseButton _pauseButton;

        private ItemData _data;
        private GameObject _prefab;

        private Image _lockOverlay, _graphic;
        private Text _label;

        public MazelCoasterStoreButton() : base()
        {
        }

        /// <summary>
        /// True only when neither the level lock nor the booster-bits lock is set.
        /// </summary>
        public override bool Purchasable
        {
            get { return !_levelLocked && !_boosterBitsLocked; }
        }

        /// <summary>
        /// Finds the "Graphic", "LockOverlay" and "Label" children by name, and sets the inherited
        /// price and level fields before Initialize and StudentDataUpdate run. Each call adds
        /// another pair of pause subscriptions, so calling it twice on one button doubles those
        /// handlers.
        /// </summary>
        public void InitializeButton(ItemData data)
        {
            _data = data;

            _graphic = transform.Find("Graphic").GetComponent<Image>();
            _lockOverlay = transform.Find("LockOverlay").GetComponent<Image>();
            _label = transform.Find("Label").GetComponent<Text>();

            _prefab = _data.Prefab;
            _price = _data.Price;
            _levelReq = _data.LevelReq;
            _graphic.sprite = _data.Sprite;

            _pauseScreen.ContinuePressed += PauseScreenContinuePressed;
            _pauseButton.PauseButtonPressed += PauseButtonPressed;
            
            Initialize();
            StudentDataUpdate();
        }

        /// <summary>
        /// Pausing makes the button non-interactable, and continuing from the pause screen restores
        /// it, so no purchase can be clicked while paused.
        /// </summary>
        private void PauseScreenContinuePressed(object sender, ValneRex.Manager.PauseScreenClickedEventArgs e)
        {
            _button.interactable = true;
        }

        private void PauseButtonPressed()
        {
            _button.interactable = false;
        }

        public override void OnClick()
        {
            if (Purchasable)
            {
                // Bits are removed before the piece is created. The piece's ITrackPiece component
                // then goes to the track manager, and the store tree node is deactivated last.
                _studentData.RemoveBoosterBits(_price);

                GameObject trackPiece = _instantiator.Instantiate(_prefab);
                _trackManager.TrackPiecePurchased(_instantiator.GetComponent<ITrackPiece>(trackPiece));
                _storeTreeNode.Deactivate();
            }
        }

        protected override void UpdateButton()
        {
            // Does nothing until InitializeButton has found all three child widgets.
            if (_lockOverlay == null || _graphic == null || _label == null ||
                _lockOverlay.gameObject == null || _graphic.gameObject == null || _label.gameObject == null)
            {
                return;
            }

            // The first two branches give identical output. Any level lock shows the silhouette
            // tint, the overlay and "Level N" whatever the bits, so a requirement of 5 reads
            // "Level 5".
            if (_levelLocked && _boosterBitsLocked)
            {
                _graphic.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (_levelLocked && !_boosterBitsLocked)
            {
                _graphic.color = _colors.SilhouetteSpriteTint.ToUnityColor();
                _lockOverlay.enabled = true;
                _label.text = "Level " + _levelReq;
                _label.color = _colors.LevelLockedBitsTextColor.ToUnityColor();
            }
            else if (!_levelLocked && _boosterBitsLocked)
            {
                // Level met but bits short: normal tint, no overlay, and the price shown in the
                // insufficient colour, with a price of 0 shown as "FREE". The final branch differs
                // only in using the sufficient colour.
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.InsufficientBitsTextColor.ToUnityColor();
            }
            else
            {
                _graphic.color = _colors.DefaultSpriteTint.ToUnityColor();
                _lockOverlay.enabled = false;
                _label.text = _price == 0 ? "FREE" : _price.ToString();
                _label.color = _colors.SufficientBitsTextColor.ToUnityColor();
            }
        }
    }
}
