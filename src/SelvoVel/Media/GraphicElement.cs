using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// A loaded image. The texture is shared by the sprites that show it and counts its own
    /// holders, so disposing the element only lets go of it.
    /// </summary>
    public class GraphicElement : MediaElement
    {
        public GraphicElement(ITexture2D texture)
        {
            Texture = texture;
        }

        public ITexture2D Texture { get; private set; }

        protected override void Dispose(bool disposing)
        {
            Texture = null;
        }
    }
}
