/*
 * Moves a yak sprite up five fixed ledges, then runs a parachute launch, landing and dance.
 * JumpYak shows the jumping animation at the current level's start point. The constructor's event
 * handlers then slide that sprite to the landing X, swap in the landing animation there and
 * advance _currentLevel. SetUpParachutingAnimations must run before the parachute steps, which are
 * meant to run in the order PrepareToLaunch, Launch, ParachuteLand, Dance. Each step that returns
 * a YakMoveWaitEvent lets the caller wait for it to finish.
 */
using ValneRex.Enum;
using ValneRex.Sprites;
using QuaviTix;
using System.Collections.Generic;
using ValneRex.Framework;

namespace SelvoVel.YakkityYak
{
    public class YakObject
    {
        /// <summary>
        /// The three lists hold one entry per level and are indexed by _currentLevel, so JumpYak
        /// may run at most five times between resets.
        /// </summary>
        private readonly List<Point> _ptsJumpingYak = new List<Point>() { new Point(-10, 675), new Point(158, 500), new Point(339, 325), new Point(484, 150), new Point(420, -25) };
        private readonly List<Point> _ptsLandingYak = new List<Point>() { new Point(158, 675), new Point(339, 500), new Point(484, 325), new Point(420, 150), new Point(284, -25) };
        /// <summary>
        /// Compared with _flipped so the sprites are mirrored only when the facing changes between
        /// levels.
        /// </summary>
        private readonly List<bool> _flipYakHorizontally = new List<bool>() { true, true, true, false, false };

        private readonly IAudioManager _audioManager;
        private readonly IGraphic _background;
        private IAnimation _parachutingYak;
        private IAnimation _parachuteLaunch;
        private IAnimation _parachuteLanding;
        private readonly IAnimation _landingYak;
        private readonly IAnimation _jumpingYak;
        private IAnimation _dancingYak;
        private readonly IAudio SFXjump;
        private readonly IAudio SFXland;
        private IAudio _sfXparaLaunch;
        private IAudio _sfXparaLand;

        private bool _initialized;
        private bool _flipped;
        private int _currentLevel;


        public YakObject(IAudioManager audioManager, IAnimation landingYak, IAnimation jumpingYak, IAudio landingSfx, IAudio jumpingSfx, IGraphic bg = null)
        {
            _audioManager = audioManager;
            _background = bg;

            _landingYak = landingYak;
            _landingYak.ChangeParentTo(_background);

            _jumpingYak = jumpingYak;
            _jumpingYak.ChangeParentTo(_background);

            // Clear any existing mirroring so both sprites start unflipped, matching _flipped's
            // initial false.
            if (_landingYak.IsFlippedHorizontally)
                _landingYak.FlipHorizontally();
            if (_jumpingYak.IsFlippedHorizontally)
                _jumpingYak.FlipHorizontally();

            SFXjump = jumpingSfx;
            SFXland = landingSfx;

            // When the jump animation ends, slide the sprite at its current Y to this level's
            // landing X over 500 with linear easing, e.g. at level 0 from X -10 to X 158.
            _jumpingYak.Completed += (s, e) =>
                _jumpingYak.MoveTo(new Point(_ptsLandingYak[_currentLevel].X, _jumpingYak.Y), 500, EaseType.Linear);

            _jumpingYak.MoveCompleted += (s, e) =>
            {
                _jumpingYak.Visible = false;              
                _jumpingYak.Seek(0);
                _landingYak.Location = _ptsLandingYak[_currentLevel];
                _landingYak.Visible = true;
                _audioManager.PlaySfx(SFXland, .5f);
                _landingYak.Play(true);

               
                // The level advances only after landing, so JumpYak's wait event has already
                // captured this level's landing point and PrepareToLaunch reads the last landing
                // as _currentLevel - 1.
                _currentLevel++;


            };

            _landingYak.Visible = false;
            _jumpingYak.Visible = false;

            _initialized = true;
            _currentLevel = 0;

        }

        public void Reinitialize()
        {
            if (!_initialized)
            {
                _landingYak.Visible = false;
                _jumpingYak.Visible = false;
                
                _initialized = true;
                _currentLevel = 0;
                return;
            }
            _landingYak.Visible = false;
            _jumpingYak.Visible = false;
            // SetUpParachutingAnimations assigns all parachute sprites together, so a non-null
            // dancer means the others are set too.
            if (_dancingYak != null)
            {
                _dancingYak.Visible = false;
                _parachutingYak.Visible = false;
                _parachuteLaunch.Visible = false;
                _parachuteLanding.Visible = false;
            }

            _initialized = true;
            _currentLevel = 0;
        }

        public YakMoveWaitEvent JumpYak()
        {
            _landingYak.Visible = false;
            _landingYak.Seek(0);
            
            // Built before anything moves, with this level's landing point; it finishes once
            // MoveCompleted has placed the landing yak there and its animation has stopped.
            YakMoveWaitEvent yakMoveEvent = new YakMoveWaitEvent(_landingYak, _ptsLandingYak[_currentLevel], _audioManager);
            
            _jumpingYak.Location = _ptsJumpingYak[_currentLevel];
            // Example: at level 0 the list says true while _flipped is false, so both sprites
            // mirror; levels 1 and 2 keep that; level 3 says false and flips them back.
            if (_flipYakHorizontally[_currentLevel] != _flipped)
            {
                _jumpingYak.FlipHorizontally();
                _landingYak.FlipHorizontally();
                _flipped = _flipYakHorizontally[_currentLevel];
            }

            _jumpingYak.Visible = true;
            _audioManager.PlaySfx(SFXjump, .5f);
            _jumpingYak.Play(true);

            return yakMoveEvent;
        }

        public void SetUpParachutingAnimations(IAnimation parachutingYak, IAnimation parachuteLaunch,IAnimation parachuteLanding, IAnimation dance, IAudio paraLaunchSfx, IAudio paraLandSfx)
        {
            _parachutingYak = parachutingYak;
            _parachuteLaunch = parachuteLaunch;
            _parachuteLanding = parachuteLanding;
            _dancingYak = dance;
            _sfXparaLaunch = paraLaunchSfx;
            _sfXparaLand = paraLandSfx;

            // Both sprites share one position, so the launch sprite is hidden as soon as the
            // parachuting animation begins.
            _parachutingYak.Started += (s, e) => _parachuteLaunch.Visible = false;
        }

        public void PrepareToLaunch()
        {
            _dancingYak.Visible = false;
            _parachutingYak.Visible = false;
            _parachuteLaunch.Visible = false;
            _parachuteLanding.Visible = false;
            _landingYak.Visible = false;
            _jumpingYak.Visible = false;

            _parachuteLaunch.Seek(0);
            // Needs at least one landed jump. After five jumps the level is 5 and the last landing
            // point is (284, -25), so the launch sprite goes to (246, -118).
            _parachuteLaunch.Location = new Point(_ptsLandingYak[_currentLevel - 1].X - 38, _ptsLandingYak[_currentLevel - 1].Y - 93);
            _parachuteLaunch.Visible = true;
            _parachutingYak.Location = _parachuteLaunch.Location;
        }

        public YakMoveWaitEvent Launch()
        {
            // The destination is the current location, so the wait ends when the launch animation
            // stops and audio is finished.
            YakMoveWaitEvent yakMoveEvent = new YakMoveWaitEvent(_parachuteLaunch, _parachuteLaunch.Location, _audioManager);

            _parachuteLaunch.Play(true);
            _audioManager.PlaySfx(_sfXparaLaunch, .5f);

            return yakMoveEvent;
        }

        public YakMoveWaitEvent ParachuteLand()
        {
            // Set before the wait event is built, so the location check holds and only animation
            // and audio decide when it finishes.
            _parachuteLanding.Location = _parachutingYak.Location;
            YakMoveWaitEvent yakMoveEvent = new YakMoveWaitEvent(_parachuteLanding, _parachuteLanding.Location, _audioManager);
            _parachutingYak.Stop();
            _parachutingYak.Visible = false;

            _parachuteLanding.Visible = true;
            _parachuteLanding.Play(true);
            
            _audioManager.PlaySfx(_sfXparaLand, .5f);

            return yakMoveEvent;
        }
        public void Dance()
        {
            _parachuteLanding.Visible = false;
            // Example: landing at (246, -118) puts the dancer at (316, 93); Loop keeps it dancing
            // until something hides it.
            _dancingYak.Location = new Point(_parachuteLanding.Location.X + 70, _parachuteLanding.Location.Y + 211);
            _dancingYak.Loop = true;
            _dancingYak.Visible = true;
            _dancingYak.Play(true);
        }

    }
}
