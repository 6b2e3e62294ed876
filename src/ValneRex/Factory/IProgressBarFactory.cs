/*
 * Creates a progress bar for a number of questions, with orientation, location, length, width,
 * completed and background colors, and a flag for the background bar.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IProgressBarFactory
    {
        IProgressBar Create(int numberOfQuestions, Orientation orientation, Point location, int length, int width, Color completedColor, Color backgroundColor, bool useBackgroundBar);
    }
}
