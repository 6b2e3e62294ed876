/*
 * Creates ticker tape visualizers for an audio sequence and a text sprite. The three overloads
 * differ only in the start index and delimiter set they pass on.
 */
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory
{
    class TickerTapeVisualizerFactory : ITickerTapeVisualizerFactory
    {
        /// <summary>
        /// Passed to every visualizer this factory creates.
        /// </summary>
        ILogger _loggingManager;

        public TickerTapeVisualizerFactory(ILogger loggingManager)
        {
            _loggingManager = loggingManager;
        }

        public ITickerTapeVisualizer Create(AudioSequence audioSequence, IText text)
        {
            // The defaults here are a null delimiter array and a start index of 0. The other two
            // overloads each override one of these defaults.
            return new TickerTapeVisualizer(_loggingManager, audioSequence, text, null, 0);
        }

        public ITickerTapeVisualizer Create(AudioSequence audioSequence, IText text, int startIndex)
        {
            return new TickerTapeVisualizer(_loggingManager, audioSequence, text, null, startIndex);
        }

        public ITickerTapeVisualizer Create(AudioSequence audioSequence, IText text, char[] delimeters)
        {
            return new TickerTapeVisualizer(_loggingManager, audioSequence, text, delimeters, 0);
        }
    }
}
