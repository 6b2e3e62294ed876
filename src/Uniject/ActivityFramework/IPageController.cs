namespace Uniject.ActivityFramework
{
    /// <summary>
    /// The image controller of a book page, which curls while the page turns.
    /// </summary>
    public interface IPageController : IImageController
    {
        /// <summary>
        /// How far the page is curled, from 1 (flat) to 0 (turned over).
        /// </summary>
        void SetCurlAmount(float curlAmount);
    }
}
