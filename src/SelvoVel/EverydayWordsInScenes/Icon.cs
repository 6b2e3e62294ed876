/*
 * Bundles a picture, its audio, optional translated audio and a pressed flag for one scene item;
 * Dispose releases only the picture.
 */
using ValneRex.Sprites;

namespace SelvoVel.EverydayWordsInScenes
{
    public class Icon
    {
        public IGraphic Picture { get; private set; }
        public IAudio IAudio { get; private set; }
        /// <summary>
        /// Null when the constructor gets no third argument.
        /// </summary>
        public IAudio TranslatedAudio { get; private set; }
        public bool WasPressed { get; set; }

        public Icon(IGraphic picture, IAudio audio, IAudio translatedAudio = null)
        {
            Picture = picture;
            IAudio = audio;
            TranslatedAudio = translatedAudio;
            WasPressed = false;
        }

        public void Dispose()
        {
            // A null picture is skipped, so Dispose is a no-op then.
            if(Picture != null)
                Picture.Dispose();
        }
    }
}
