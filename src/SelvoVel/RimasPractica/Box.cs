/*
 * Plain holder tying a graphic to its audio and starting point; neither constructor checks its
 * arguments for null.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.RimasPractica
{
    class Box
    {
        public IGraphic BoxGraphic { get; set; }
        public IAudio BoxAudio { get; set; }
        public Point BoxOrigPoint { get; set; }

        public Box() { }

        public Box(IGraphic boxGraphic, IAudio boxAudio, Point boxOrigPoint)
        {
            BoxGraphic = boxGraphic;
            BoxAudio = boxAudio;
            BoxOrigPoint = boxOrigPoint;
        }
    }
}
