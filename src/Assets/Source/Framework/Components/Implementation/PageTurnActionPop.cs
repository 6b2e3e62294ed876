/*
 * Turns a page at once by showing the next page and hiding the current one, then raises PageTurned
 * followed by PageTurning with the two page numbers. The direction and the audio flag are not
 * used, and both curl operations throw NotSupportedException.
 */
using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Framework;
using QuaviTix.Extensions;

namespace Assets.Source.Framework.Components.Implementation
{
    public class PageTurnActionPop : IPageTurnAction
    {
        private IPage _currentPage;
        private IPage _nextPage;
        private EventHandler<PageTurnedEventArgs> _turned;
        private EventHandler<PageTurnedEventArgs> _turning;

        #region IPageTurnAction Members
        public event EventHandler<PageTurnedEventArgs> PageTurned
        {
            add { _turned += value; }
            remove { _turned -= value; }
        }

        public event EventHandler<PageTurnedEventArgs> PageTurning
        {
            add { _turning += value; }
            remove { _turning -= value; }
        }

        public void TurnPage(PageTurnDirection turnDirection, IPage currentPage, IPage nextPage, bool interruptPageAudio)
        {            
            _currentPage = currentPage;
            _nextPage = nextPage;
            nextPage.Visible = true;
            // The current page is hidden only when one is given; the next page is always made
            // visible.
            if (currentPage != null)
            {
                currentPage.Visible = false;
            }
            if (_turned != null)
            {
                _turned.RaiseEvent(this, new PageTurnedEventArgs(_currentPage.PageNumber, _nextPage.PageNumber));
            }
            if (_turning != null)
            {
                _turning.RaiseEvent(this, new PageTurnedEventArgs(_currentPage.PageNumber, _nextPage.PageNumber));
            }            
        }

        /// <summary>
        /// Callers that need partial curls need a different IPageTurnAction, because both curl
        /// members throw here.
        /// </summary>
        public void CurlPage(PageTurnDirection turnDirection, IPage currentPage, IPage nextPage, bool interruptPageAudio, float curlAmount)
        {
            throw new NotSupportedException();
        }

        public bool FinishPartialPageCurl(Point point)
        {
            throw new NotSupportedException();
        }        
        #endregion
    }
}
