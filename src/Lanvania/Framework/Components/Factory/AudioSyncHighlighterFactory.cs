/*
 * Creates audio sync highlighters that pair an audio sequence with a text, through seven Create
 * overloads. Overloads that take a single IAudio wrap it in a new AudioSequence, while the others
 * use the given sequence. Every highlighter receives the logger stored at construction. Overloads
 * without delimiters pass null for them, and only one overload supplies a start index.
 */
using ValneRex.Components;
using ValneRex.Sprites;
using ValneRex.Media;
using ValneRex.Framework;
using ValneRex.Factory;
using Lanvania.Framework.Components.Implementation;

namespace Lanvania.Framework.Components.Factory
{
    public class AudioSyncHighlighterFactory : IAudioSyncHighlighterFactory
    {
        /// <summary>
        /// One logger, given once, is shared by every highlighter this factory creates.
        /// </summary>
        private readonly ILogger _logger;

        public AudioSyncHighlighterFactory(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A new AudioSequence is built around the single audio on every call, so two highlighters
        /// never share one.
        /// </summary>
        public IAudioSyncHighlighter Create(IAudio audio, IText text)
        {
            return new AudioSyncHighlighter(new AudioSequence(audio), text, _logger);
        }

        /// <summary>
        /// Passes null where delimiters go, so that only isCuePointsNamed is set beyond the
        /// defaults.
        /// </summary>
        public IAudioSyncHighlighter Create(IAudio audio, IText text, bool isCuePointsNamed)
        {
            return new AudioSyncHighlighter(new AudioSequence(audio), text, _logger, null, isCuePointsNamed);
        }

        public IAudioSyncHighlighter Create(IAudio audio, IText text, char[] delimeters, bool isCuePointsNamed)
        {
            return new AudioSyncHighlighter(new AudioSequence(audio), text, _logger, delimeters, isCuePointsNamed);
        }

        public IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text)
        {
            return new AudioSyncHighlighter(audioSequence, text, _logger);
        }
        public IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text, bool isCuePointsNamed)
        {
            return new AudioSyncHighlighter(audioSequence, text, _logger, null, isCuePointsNamed);
        }
        /// <summary>
        /// The only overload that passes startIndex, and it accepts only an existing AudioSequence.
        /// </summary>
        public IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text, bool isCuePointsNamed, int startIndex)
        {
            return new AudioSyncHighlighter(audioSequence, text, _logger, null, isCuePointsNamed, startIndex);
        }
        /// <summary>
        /// Caller-supplied delimiters take the place of the null passed by the other overloads.
        /// </summary>
        public IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text, char[] delimeters, bool isCuePointsNamed)
        {
            return new AudioSyncHighlighter(audioSequence, text, _logger, delimeters, isCuePointsNamed);
        }
    }
}
