/*
 * Bundles two points, two widths and two font sizes, paired by their trailing 1 or 2, with one
 * Color that both share. The constructor only copies its arguments, so the struct carries values
 * and has no behavior of its own.
 */
using QuaviTix;

namespace SelvoVel.IntroToInferentialQuestions
{
    public struct BookTextOptions
    {
        public Point Location1;
        public Point Location2;
        public int Width1;
        public int Width2;
        public int FontSize1;
        public int FontSize2;
        public Color Color;

        public BookTextOptions(Point location1, Point location2, int width1, int width2, int fontSize1, int fontSize2, Color color)
        {
            Location1 = location1;
            Location2 = location2;
            Width1 = width1;
            Width2 = width2;
            FontSize1 = fontSize1;
            FontSize2 = fontSize2;
            Color = color;
        }

    }
}
