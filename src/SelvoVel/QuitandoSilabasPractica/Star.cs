/*
 * Plain holder that pairs a star graphic with its audio.
 */
namespace SelvoVel.QuitandoSilabasPractica
{
    using ValneRex.Sprites;

    public class Star
    {
        public IGraphic Graphic { get; set; }

        public IAudio Audio { get; set; }
    }
}
