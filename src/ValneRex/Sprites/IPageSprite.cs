namespace ValneRex.Sprites
{
    /// <summary>
    /// The background graphic of a book page; it curls while the page turns and also holds the
    /// page's other sprites.
    /// </summary>
    public interface IPageSprite : IGraphic, IRectangleSprite
    {
        /// <summary>
        /// Whether the page is drawn in front of the facing page during a turn; null when neither
        /// is turning.
        /// </summary>
        bool? IsInFront { get; set; }

        /// <summary>
        /// How far the page is curled, from 0 (flat) to 1 (turned over).
        /// </summary>
        void SetCurlAmount(float curlAmount);
    }
}
