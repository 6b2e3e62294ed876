/*
 * Creates a ticker tape visualizer that pairs an audio sequence with a text sprite. Other
 * overloads add a start index or delimiter characters.
 */
using ValneRex.Components;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface ITickerTapeVisualizerFactory
    {
        ITickerTapeVisualizer Create(AudioSequence audioSequence, IText text);
        ITickerTapeVisualizer Create(AudioSequence audioSequence, IText text, int startIndex);
        ITickerTapeVisualizer Create(AudioSequence audioSequence, IText text, char[] delimeters);
    }
}
