using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// A loaded video: the movie texture, and the address it was loaded from for players that
    /// stream it themselves.
    /// </summary>
    public class VideoElement : MediaElement
    {
        public VideoElement(IMovieTexture movie, string url)
        {
            Movie = movie;
            Url = url;
        }

        /// <summary>
        /// Null for a stub video, which has no movie.
        /// </summary>
        public IMovieTexture Movie { get; private set; }

        public string Url { get; private set; }

        protected override void Dispose(bool disposing)
        {
            Movie = null;
        }
    }
}
