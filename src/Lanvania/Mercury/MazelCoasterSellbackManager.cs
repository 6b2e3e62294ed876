/*
 * Tracks the track piece the player last selected and pays half its price back when the sell
 * confirm menu's Yes is pressed. Selections arrive as TrackPieceSelected events whose sender is
 * the piece. Senders that are not ISellable, including the null sender sent on deselect, leave the
 * previous item selected.
 */
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Enum;
using Zenject;
using UnityEngine;
using ValneRex.Framework;

namespace Lanvania.Mercury
{
    public class MazelCoasterSellbackManager : MonoBehaviour, ISellbackManager
    {
        [Inject]
        public ITrackManager _trackManager;

        [Inject]
        public IStudentData _studentData;

        [Inject]
        public IConfirmMenu _sellbackConfirmMenu;

        public event System.Action SellbackValueChanged;

        const float SELLBACK_RATE = 0.5f;

        public ISellable SelectedItem { get; private set; }
        public float SellbackRate
        {
            get { return SELLBACK_RATE; }
        }


        public void Start()
        {
            _trackManager.TrackPieceSelected += TrackPieceSelected;
            _sellbackConfirmMenu.YesPressed += Sell;
        }

        void TrackPieceSelected(object sender, System.EventArgs e)
        {
            ISellable newSellableItem = sender as ISellable;
            if (newSellableItem != null)
            {
                SetItem(newSellableItem);
            }
        }

        public void Sell()
        {
            SelectedItem.Sold();
            _studentData.RefundOldBoosterBits(SellbackValue());
        }

        void SetItem(ISellable sellable)
        {
            SelectedItem = sellable;
            SellbackValueChanged.RaiseAction();
        }

        public int SellbackValue()
        {
            // The int cast truncates toward zero: a price of 99 gives 49.5 and returns 49; with
            // nothing selected the value is 0.
            return SelectedItem != null ? (int)(SelectedItem.Price * SELLBACK_RATE) : 0;
        }
    }
}
