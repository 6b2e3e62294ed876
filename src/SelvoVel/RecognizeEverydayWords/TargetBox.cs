/*
 * Pairs a target graphic with its background graphic and has no behavior of its own.
 */
namespace SelvoVel.RecognizeEverydayWords
{
    using ValneRex.Sprites;

    public class TargetBox
    {
        public IGraphic Background { get; set; }
        public IGraphic Target { get; set; }
    }
}
