/*
 * Starts the sibling nav menu button disabled and enables it only from track piece selection until
 * placement finishes. This is the reverse of how the play button reacts to the same two events.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    [RequireComponent(typeof(uNavMenuButton))]
    public class MazelCoasterSellBackButton : MonoBehaviour
    {
        [Zenject.InjectAttribute]
        private ITrackManager _trackManager;

        private uNavMenuButton _navMenuButton;

        public MazelCoasterSellBackButton() : base()
        {
        }

        public void Start()
        {
            _navMenuButton = GetComponent<uNavMenuButton>();
            _navMenuButton.DisableControl(false, true);

            _trackManager.TrackPieceSelected += (s, e) => { _navMenuButton.EnableControl(); };
            _trackManager.FinishedPlacingTrackPiece += () => { _navMenuButton.DisableControl(false, true); };
        }

    }
}
