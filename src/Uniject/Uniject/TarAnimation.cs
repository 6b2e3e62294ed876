using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// The parts of an animation read from a tar archive; a part the archive lacks stays null.
    /// </summary>
    public class TarAnimation
    {
        public string JSON { get; set; }

        public ITexture2D Atlas { get; set; }

        public IAudioClip Sound { get; set; }
    }
}
