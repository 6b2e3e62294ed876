/*
 * Keeps the play button in step with the track editor. The button is disabled from track piece
 * selection until placement finishes, and while the customizer is active, and is re-enabled at the
 * end of each. Its alternate sprite shows while a new piece plays and is cleared when riding stops
 * or completes.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    [RequireComponent(typeof(NavMenuButtonWithSpriteOverride))]
    public class MazelCoasterPlayButton : MonoBehaviour
    {
        [InjectAttribute]
        private ITrackManager _trackManager;

        [InjectAttribute("Customizer")]
        private ActivatableAction _customizerAction;

        private NavMenuButtonWithSpriteOverride _button;

        public MazelCoasterPlayButton() : base()
        {
        }

        public void Start()
        {
            _button = GetComponent<NavMenuButtonWithSpriteOverride>();

            _trackManager.TrackPieceSelected += (s, e) => { _button.DisableControl(false, true); };
            _trackManager.FinishedPlacingTrackPiece += _button.EnableControl;

            _customizerAction.Activated += () => { _button.DisableControl(false, true); };
            _customizerAction.Deactivated += () => { _button.EnableControl(); };

            // SpriteOverride(true) swaps in the button's StateBSprite; SpriteOverride(false)
            // removes the override and shows the normal sprite again.
            _trackManager.NewPiecePlaying += () => { _button.SpriteOverride(true); };
            _trackManager.StoppedRiding += () => { _button.SpriteOverride(false); };
            _trackManager.CompletedRiding += () => { _button.SpriteOverride(false); };
        }
    }
}
