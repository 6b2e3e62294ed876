/*
 * Waits on a drawable rectangle until it is disposed, its points are connected, or Interrupt sets
 * the flag. Interrupt only sets the flag and does not touch the rectangle.
 */
using ValneRex.Sprites;

namespace ValneRex.Event
{
    public class DrawingWaitEvent : WaitEvent
    {
        private readonly IDrawableRectangle _drawingRectangle;
        public bool Interrupted { get; set; }

        public DrawingWaitEvent(IDrawableRectangle drawingRectangle)
        {
            _drawingRectangle = drawingRectangle;
        }

        public override bool IsFinished
        {
            get { return _drawingRectangle.IsDisposed || Interrupted || _drawingRectangle.PointsConnected; }
        }

        public override void Interrupt()
        {
            Interrupted = true;
        }
    }
}
