/*
 * Animates a page turn as a timed curl of one page's background image, raising PageTurning when a
 * turn starts and PageTurned when it completes. TurnPage and FinishPartialPageCurl both lead into
 * Flip, which stores a start time and sets the Flipping state. Update then calls PageFlipFrame
 * each frame until the elapsed time reaches _flipTimeInMillis, and FinishTurn hides the old page.
 * CurlPage sets a curl amount given by the caller, and FinishPartialPageCurl then either completes
 * that curl as a flip already partway done or undoes it with AbortFlip. Going forward, the current
 * page's image curls from 1 toward 0; going back, the next page's image curls from 0 toward 1.
 */
using System;
using SelvoVel;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.Extensions;

namespace Assets.Source.Framework.Components.Implementation
{
    public class PageTurnActionFlip : ComponentBase, IPageTurnAction
    {
        public enum PageState { Flipped, Flipping, Curled, Curling, Idle };

        private readonly IDateTime _dateTime;
        private IPage _nextPage;
        private IPage _currentPage;
        private PageTurnDirection _turnDirection = PageTurnDirection.Forward;
        /// <summary>
        /// Set to Flipping from Flip until FinishTurn; Update reads only this value to decide
        /// whether to draw a frame.
        /// </summary>
        private PageState _state = PageState.Idle;       
        private IAudioManager _audioManager;
        private long _elapsedTimeInMillis;
        private long _animationStartTime;
        /// <summary>
        /// Starts true; PrepareFlip clears it and FinishTurn or AbortFlip sets it again, and
        /// TurnPage reads it to complete an unfinished turn before starting a new one.
        /// </summary>
        private bool _finishedTurning = true;
        /// <summary>
        /// Length of a full flip; PageFlipFrame divides elapsed milliseconds by it to get progress.
        /// </summary>
        private int _flipTimeInMillis = 1000;
        private EventHandler<PageTurnedEventArgs> _turning;
        private EventHandler<PageTurnedEventArgs> _turned;
        private ILogger _logger;


        public PageTurnActionFlip(GameObjectBase gameObject, IDateTime dateTime, IAudioManager audioManager, ILogger logger)
            : base(gameObject)
        {
            _dateTime = dateTime;
            _state = PageState.Idle;
            _audioManager = audioManager;

            _logger = logger;
        }

        public event EventHandler<PageTurnedEventArgs> PageTurning 
        {
            add { _turning += value; }
            remove { _turning -= value; }
        }

        public event EventHandler<PageTurnedEventArgs> PageTurned
        {
            add { _turned += value; }
            remove { _turned -= value; }
        }

        /// <summary>
        /// Forward: the next page goes one z-level below the current page and shows its children
        /// while the current page's are hidden, so the curling current image uncovers it. Back: the
        /// current page goes below the next page, whose children stay hidden until FinishTurn, and
        /// the next page's image is marked in front.
        /// </summary>
        private void PrepareFlip()
        {
            _finishedTurning = false;
            _nextPage.Visible = true;
            if (_turnDirection == PageTurnDirection.Forward)
            {
                _nextPage.ZIndex = _currentPage.ZIndex - 1;
                _currentPage.HideChildren();
                _nextPage.ShowChildren();
                _currentPage.BackgroundImage.IsInFront = true;
                _nextPage.BackgroundImage.IsInFront = false;
            }
            else
            {
                _currentPage.ZIndex = _nextPage.ZIndex - 1;
                _currentPage.ShowChildren();
                _nextPage.HideChildren();
                _currentPage.BackgroundImage.IsInFront = false;
                _nextPage.BackgroundImage.IsInFront = true;
            }
        }

        // turn back to current page
        private void AbortFlip()
        {
            _finishedTurning = true;
            _nextPage.Visible = false;
            _nextPage.BackgroundImage.IsInFront = null;
            // Forward restores the current page one level above the next page and shows its
            // children again; back puts the next page one level above the current one.
            if (_turnDirection == PageTurnDirection.Forward)
            {
                _currentPage.ZIndex = _nextPage.ZIndex + 1;
                _currentPage.ShowChildren();
            }
            else
            {
                _nextPage.ZIndex = _currentPage.ZIndex + 1;
            }
        }

        /// <summary>
        /// Only Forward and Back are accepted; any other direction throws ArgumentException.
        /// PageTurning is raised after the pages are stored and before this flip changes anything on screen.
        /// </summary>
        public void TurnPage(PageTurnDirection turnDirection, IPage currentPage, IPage nextPage, bool interruptPageAudio)
        {
            if (turnDirection != PageTurnDirection.Forward && turnDirection != PageTurnDirection.Back)
            {
                throw new ArgumentException(string.Format("This turn direction is not supported. [{0}]", turnDirection));
            }
            // If the last turn has not finished, FinishTurn runs first, on the last turn's pages, so
            // its PageTurned fires before this flip's pages are stored.
            if (!_finishedTurning)
            {
                FinishTurn();    
            }

            _turnDirection = turnDirection;
            _currentPage = currentPage;
            _nextPage = nextPage;
            
            if (_turning != null)
            {
                _turning.RaiseEvent(this, new PageTurnedEventArgs(currentPage.PageNumber, nextPage.PageNumber));
            }

            // PrepareFlip must come after the pages are stored because it reads _currentPage and
            // _nextPage; Flip then starts the clock from now.
            PrepareFlip();
            Flip(interruptPageAudio, _dateTime.Now.Ticks);
        }

        /// <summary>
        /// Unlike TurnPage, this raises PageTurning before storing the pages, does not check the
        /// direction or complete an unfinished turn, and does not set the Flipping state, so Update
        /// leaves the curl where the caller put it.
        /// </summary>
        public void CurlPage(PageTurnDirection turnDirection, IPage currentPage, IPage nextPage, bool interruptPageAudio, float curlAmount)
        {
            if (_turning != null)
            {
                _turning.RaiseEvent(this, new PageTurnedEventArgs(currentPage.PageNumber, nextPage.PageNumber));
            }

            _turnDirection = turnDirection;
            _currentPage = currentPage;
            _nextPage = nextPage;
            _logger.Debug("Curl amount" + curlAmount);
            PrepareFlip();

            if (turnDirection == PageTurnDirection.Forward)
            {   
                currentPage.BackgroundImage.SetCurlAmount(curlAmount);
            }
            else
            {                
                nextPage.BackgroundImage.SetCurlAmount(curlAmount);
            }
        }

        /// <summary>
        /// On release of a partial curl: forward completes when point.X is below three quarters of
        /// the current page image's width (600 for a width of 800), back when it is above a quarter
        /// (200). Otherwise the curl is reset to 1, the flip is undone and false is returned.
        /// </summary>
        public bool FinishPartialPageCurl(Point point)
        {
            if (_turnDirection == PageTurnDirection.Forward && point.X < _currentPage.BackgroundImage.Width * 3 / 4)
            {
                // The ratio is the share of the turn already covered by the drag; the start time
                // is moved back by that share of _flipTimeInMillis, at 10000 ticks per
                // millisecond, so PageFlipFrame resumes partway through instead of from the start.
                var elementTimeRatio = 1 - (point.X / _nextPage.Width);
                var newAnimationStartTime = _dateTime.Now.Ticks - (Convert.ToInt64(_flipTimeInMillis * elementTimeRatio) * 10000);
                Flip(true, newAnimationStartTime);                
                return true;
            }
            if (_turnDirection == PageTurnDirection.Back && point.X > _currentPage.BackgroundImage.Width / 4)
            {
                // Going back, the share already covered is X over the width itself, because the
                // next page's curl rises as progress grows.
                var elementTimeRatio = (point.X / _nextPage.Width);
                var newAnimationStartTime = _dateTime.Now.Ticks - (Convert.ToInt64(_flipTimeInMillis * elementTimeRatio) * 10000);
                Flip(true, newAnimationStartTime);
                return true;
            }
            _currentPage.BackgroundImage.SetCurlAmount(1f);
            AbortFlip();
            _finishedTurning = true;
            return false;            
        }

        /// <summary>
        /// Only the Flipping state advances the animation; curls set by CurlPage stay as they are.
        /// </summary>
        protected override void Update()
        {
            if (_state == PageState.Flipping)
            {
                PageFlipFrame();
            }
        }

        /// <summary>
        /// Drawing the first frame here makes the curl change on this call rather than only at the
        /// next Update.
        /// </summary>
        private void Flip(bool interruptPageAudio, long animationStartTime)
        {            
            if (interruptPageAudio)
            {
                _audioManager.InterruptAudioSequence();
            }            
            
            _state = PageState.Flipping;
            _elapsedTimeInMillis = 0;
            _animationStartTime = animationStartTime;
            PageFlipFrame();
        }

        /// <summary>
        /// _state is Flipped only while this body runs, and it is back to Idle before PageTurned is
        /// raised, so a handler may start another turn. Forward resets the current page's curl to 1
        /// as that page is hidden; back sets the next page's curl to 1 and shows its children,
        /// which PrepareFlip had hidden.
        /// </summary>
        private void FinishTurn()
        {
            if (_state != PageState.Flipped)
            {
                _state = PageState.Flipped;
                if (_turnDirection == PageTurnDirection.Forward)
                {
                    _currentPage.BackgroundImage.SetCurlAmount(1f);
                }
                else
                {
                    _nextPage.BackgroundImage.SetCurlAmount(1f);
                    _nextPage.ShowChildren();
                }
                _currentPage.Visible = false;
                _currentPage.BackgroundImage.IsInFront = null;
                _nextPage.BackgroundImage.IsInFront = true;
                _finishedTurning = true;
                _elapsedTimeInMillis = 0;
                _state = PageState.Idle;
                if (_turned != null)
                {
                    _turned.RaiseEvent(this, new PageTurnedEventArgs(_currentPage.PageNumber, _nextPage.PageNumber));
                }
            }
        }

        /// <summary>
        /// The limit is checked before elapsed time is recomputed, so FinishTurn runs on the call
        /// after elapsed reaches _flipTimeInMillis. Example: 250 ms after the start, progress is
        /// 0.25, giving a forward curl of 0.75 or a back curl of 0.25.
        /// </summary>
        private void PageFlipFrame()
        {
            if (_elapsedTimeInMillis < _flipTimeInMillis)
            {   
                // Divides the tick difference by 10000, which the code treats as the number of
                // ticks per millisecond.
                _elapsedTimeInMillis = (_dateTime.Now.Ticks - _animationStartTime) / 10000;
                var animationProgress = (double)_elapsedTimeInMillis / _flipTimeInMillis;
                if (_turnDirection == PageTurnDirection.Forward)
                {
                    _currentPage.BackgroundImage.SetCurlAmount(1f - Convert.ToSingle(animationProgress));
                }
                else
                {
                    _nextPage.BackgroundImage.SetCurlAmount(Convert.ToSingle(animationProgress));
                }
            }
            else
            {
                FinishTurn();
            }
        }
    }
}
