/*
 * Builds a new progress bar on every call, giving it the rectangle factory held here along with
 * the caller's question count, orientation, location, size, colours and background-bar flag, all
 * passed through unchanged.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    public class ProgressBarFactory : IProgressBarFactory
    {
        private readonly IRectangleFactory _rectangleFactory;

        public ProgressBarFactory(IRectangleFactory rectangleFactory)
        {
            _rectangleFactory = rectangleFactory;
        }

        public IProgressBar Create(int numberOfQuestions, Orientation orientation, Point location, int length, int width, Color completedColor, Color backgroundColor, bool useBackgroundBar)
        {
            return new ProgressBar(_rectangleFactory, numberOfQuestions, orientation, location, length, width, completedColor, backgroundColor, useBackgroundBar);
        }
    }
}
