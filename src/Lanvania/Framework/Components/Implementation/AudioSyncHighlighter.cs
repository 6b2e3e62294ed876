/*
 * Highlights the words of a text one at a time in step with cue points fired by the audios of a
 * sequence. The constructor strips formatting from the text, splits it into words, and subscribes
 * to every audio's start, cue and stop events and to the sequence's stop event. Each cue point
 * moves a shared word index forward and highlights the matching word, counting earlier occurrences
 * so that a repeated word highlights the correct instance. When the sequence stops, the index
 * resets, highlights clear and the Stopped event is passed on; Dispose removes every subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    public class AudioSyncHighlighter : IDisposable, IAudioSyncHighlighter
    {
        private readonly int _startIndex;
        private readonly bool _isCuePointNamed;
        private readonly AudioSequence _sequence;
        protected readonly IText _text;
        /// <summary>
        /// Number of times each lowercased word has been highlighted since the first audio last
        /// started, used to pick which occurrence to highlight.
        /// </summary>
        private readonly Dictionary<string, int> _wordInstances;
        private readonly string[] _splitSentence;
        private readonly ILogger _logger;
        protected int _cuePointIndex;

        public AudioSyncHighlighter(AudioSequence audioSequence, IText text, ILogger logger, char[] delimeters = null,
            bool isCuePointsNamed = true, int startIndex = 0)
        {
            _startIndex = startIndex;
            _isCuePointNamed = isCuePointsNamed;
            _sequence = audioSequence;
            _text = text;
            _logger = logger;
            _wordInstances = new Dictionary<string, int>();
            // Without delimiters the word splitter is used; with delimiters empty entries are
            // dropped, so "a,,b" split on ',' gives two words.
            _splitSentence = delimeters == null
                ? text.GetText().StripHtmlFormatting().SplitWords()
                : SplitString(text.GetText().StripHtmlFormatting(), delimeters);

            foreach(var eachAudio in _sequence.Audios)
            {
                eachAudio.Started          += AudioStarted;
                eachAudio.CuePointReached  += CuePointHandler;
                eachAudio.Stopped          += AudioStopped;
            }
            _sequence.Stopped     += AudioSequenceStopped;
            Enabled                         = true;
        }

        public event AudioSequenceEventHandler Stopped;


        public bool Enabled { get; set; }

        private static string[] SplitString(string text, char[] delimeters)
        {
            return text.Split(delimeters, StringSplitOptions.RemoveEmptyEntries);
        }

        private void AudioStarted(object sender, AudioEventArgs args)
        {
            // Only the first audio resets occurrence counts, so counts carry across later audios
            // in the same sequence; the word index is not reset here.
            if (args.Audio == _sequence.Audios.FirstOrDefault())
            {
                _wordInstances.Clear();
            }
        }

        private void AudioSequenceStopped(object sender, AudioSequenceEventArgs args)
        {
            if (args.AudioSequence.Audios.Count == 0)
            {
                _logger.Error("You have no audio. Can't sync highlight");
                return;
            }
            // The warning is skipped when playback was interrupted or the first audio reports zero
            // total time, since fewer cues are then expected.
            if (_cuePointIndex < _splitSentence.Length && !args.Interrupted && args.AudioSequence.Audios[0].TotalTime != 0)
            {
                _logger.Error("You have less cue points in your audio than words in your text. Your audio will not sync highlight correctly.");
            }
            _cuePointIndex = 0;
            _text.UnHighlightAllText();
            if (Stopped != null)
            {
                Stopped(sender, args);
            }
        }

        private void AudioStopped(object sender, AudioEventArgs args)
        {
            _text.UnHighlightAllText();
        }

        private void CuePointHandler(object sender, CuePointReachedEventArgs args)
        {
            // While disabled, cues are ignored and the index does not advance, so later cues pair
            // with earlier words than they would otherwise.
            if (!Enabled)
            {
                return;
            }

            try
            {
                string highlightCandidate;
                if (_isCuePointNamed)
                {
                    var regex = new Regex(@"Cue\s*\d+", RegexOptions.IgnoreCase);
                    var match = regex.Match(args.Text);
                    // A named cue like "Cue 3" (any case, optional spaces) takes the next split
                    // word; any other cue text is itself the word to highlight. The index advances
                    // in both cases to keep cues and words paired.
                    highlightCandidate = match.Success ? _splitSentence[_cuePointIndex].ToLower() : args.Text.ToLower();
                    _cuePointIndex++;
                }
                else
                {
                    highlightCandidate = _splitSentence[_cuePointIndex++].ToLower();
                }

                _text.UnHighlightAllText();

                // For "the cat the", the first "the" gets instance 1, "cat" 1, and the second
                // "the" 2, so the second occurrence is highlighted.
                var instanceOfWord = 0;
                if (_wordInstances.ContainsKey(highlightCandidate))
                {
                    instanceOfWord = _wordInstances[highlightCandidate];
                }
                _wordInstances[highlightCandidate] = ++instanceOfWord;
                // _startIndex is passed through so highlighting works from the position given at
                // construction.
                _text.HighlightText(highlightCandidate, instanceOfWord, true, true, true, _startIndex);
            }
            catch (IndexOutOfRangeException)
            {
                _logger.Error("You have more cue points in your audio than words in your text. Your audio will not sync highlight correctly.");
            }
        }

        /// <summary>
        /// Lets callers restart pairing from the first word without waiting for the sequence to
        /// stop.
        /// </summary>
        public void ResetCuePointIndex()
        {
            _cuePointIndex = 0;
        }

        public void Dispose()
        {
            foreach(var eachAudio in _sequence.Audios)
            {
                eachAudio.CuePointReached -= CuePointHandler;
                eachAudio.Started -= AudioStarted;
                eachAudio.Stopped -= AudioStopped;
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
