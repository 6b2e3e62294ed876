using SelvoVel.Media;
using Uniject.ActivityFramework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// The graphic of a book page, on a page controller.
    /// </summary>
    public class PageSprite : Graphic, IPageSprite
    {
        private readonly IPageController _pageController;

        public PageSprite(IMediaSet mediaSet, string mediaName, IPageController pageController, ISprite parentSprite, ILayoutManager layoutManager,
            BlinkManager blinkManager, FlashManager flashManager, MediaElementLoaderFactory mediaElementLoaderFactory, TweenFactory tweenFactory, StateManager stateManager)
            : base(mediaSet, mediaName, pageController, false, parentSprite, layoutManager, blinkManager, flashManager, mediaElementLoaderFactory, tweenFactory, stateManager)
        {
            _pageController = pageController;
        }

        public bool? IsInFront { get; set; }

        /// <summary>
        /// How far the page is curled, from 1 (flat) to 0 (turned over).
        /// </summary>
        public float CurlAmount { get; private set; }

        public void SetCurlAmount(float curlAmount)
        {
            CurlAmount = curlAmount;
            _pageController.SetCurlAmount(curlAmount);
        }
    }
}
