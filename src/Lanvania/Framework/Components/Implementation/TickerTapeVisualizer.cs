/*
 * Reveals the words of a text one at a time in step with audio cue points. The constructor splits
 * the text into words, hides each occurrence of each word, and subscribes to every audio in the
 * sequence. Each cue point then shows the next word by position. A per-word counter picks which
 * occurrence to reveal when a word repeats. The counter resets whenever an audio starts, the
 * position resets when the sequence stops, and Dispose removes the handlers.
 */
using System;
using System.Collections.Generic;

using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Event;

namespace Lanvania.Framework.Components.Implementation
{
    public class TickerTapeVisualizer : ITickerTapeVisualizer
    {
        private readonly ILogger _loggingManager;
        private readonly int _startIndex;

        private readonly AudioSequence _sequence;

        private readonly IText _text;

        /// <summary>
        /// Counts occurrences per word so repeats are addressed by number. In "the cat the", the
        /// second "the" is occurrence 2.
        /// </summary>
        private readonly Dictionary<string, int> _wordInstances;

        private static readonly char[] DefaultDelimiters = { ' ', '\t' };
        private readonly string[] _splitSentence;
        private int _cuePointIndex;

        public event AudioSequenceEventHandler Stopped;

        public TickerTapeVisualizer(ILogger loggingManager, AudioSequence audioSequence, IText text, char[] delimeters = null, int startIndex = 0)
        {
            _loggingManager = loggingManager;
            _startIndex = startIndex;

            _sequence = audioSequence;
            _text = text;
            _wordInstances = new Dictionary<string, int>();
            _splitSentence = SplitString(text.GetText(), delimeters ?? DefaultDelimiters);

            foreach (IAudio a in _sequence.Audios)
            {
                a.Started += AudioStarted;
                a.CuePointReached += CuePointHandler;
            }
            _sequence.Stopped += AudioSequenceStopped;

            Enabled = true;
            // Hides every word on construction. For "a b a" the calls are a#1, b#1, a#2, which
            // leaves counts in the dictionary until an audio starts.
            foreach (string word in _splitSentence)
            {
                var index = 0;
                if (_wordInstances.ContainsKey(word))
                {
                    index = _wordInstances[word];
                }
                _wordInstances[word] = ++index;
                bool isMatch = _text.HideWord(word, index, false, true, true, _startIndex);
                if (!isMatch)
                {
                    _loggingManager.WarnFormat("Was not able to hide word: {0} index: {1}",
                                              word, index);
                }
            }
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Runs of delimiters yield no empty words, so "a  b" splits into two words, not three.
        /// </summary>
        private static string[] SplitString(string text, char[] delimeters)
        {
            //remove empties
            return text.Split(delimeters, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Clears counts left by the hiding pass so cue numbering starts at 1. It fires for every
        /// audio in the sequence, so counting restarts at each audio while _cuePointIndex keeps
        /// advancing.
        /// </summary>
        private void AudioStarted(object sender, AudioEventArgs args)
        {
            _wordInstances.Clear();
        }

        private void AudioSequenceStopped(object sender, AudioSequenceEventArgs args)
        {
            // Resetting the position makes a replay start again from the first word.
            _cuePointIndex = 0;
            if (Stopped != null)
            {
                Stopped(sender, args);
            }
        }

        private void CuePointHandler(object sender, CuePointReachedEventArgs args)
        {
            // Disabled cues are dropped without advancing the position, so later cues reveal the
            // words that would have come next.
            if (!Enabled)
                return;
            // Each cue takes the word at the current position. A cue beyond the last word makes
            // this index throw IndexOutOfRangeException.
            var wordToDisplay = _splitSentence[_cuePointIndex++];
            var index = 0;
            if (_wordInstances.ContainsKey(wordToDisplay))
            {
                index = _wordInstances[wordToDisplay];
            }
            _wordInstances[wordToDisplay] = ++index;
            bool isMatch = _text.ShowWord(wordToDisplay, index, false, true, _startIndex, true);
            if (!isMatch)
            {
                _loggingManager.WarnFormat("Was not able to show word: {0} index: {1}",
                                          wordToDisplay, index);
            }
        }

        /// <summary>
        /// Detaches from the same audios and sequence the constructor subscribed to. Words already
        /// hidden or shown in the text stay as they are.
        /// </summary>
        public void Dispose()
        {
            foreach (IAudio a in _sequence.Audios)
            {
                a.CuePointReached -= CuePointHandler;
                a.Started -= AudioStarted;
            }
            _sequence.Stopped -= AudioSequenceStopped;
        }

        public void Enable()
        {
            Enabled = true;
        }

        public void Disable()
        {
            Enabled = false;
        }
    }
}
