using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// A loaded animation: its frame data as JSON, its atlas texture and, when it has one, its
    /// sound.
    /// </summary>
    public class AnimationElement : MediaElement
    {
        public AnimationElement(string jsonText, ITexture2D texture, IAudioClip audioClip)
        {
            JsonText = jsonText;
            Texture = texture;
            AudioClip = audioClip;
        }

        public string JsonText { get; private set; }

        public ITexture2D Texture { get; private set; }

        /// <summary>
        /// Null for an animation without sound.
        /// </summary>
        public IAudioClip AudioClip { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (AudioClip != null) AudioClip.Dispose();
                Texture = null;
                AudioClip = null;
            }
        }
    }
}
