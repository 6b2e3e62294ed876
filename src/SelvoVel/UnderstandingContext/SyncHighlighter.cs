/*
 * Highlights words in a text as audio playback reaches cue points. Each cue's text is lowercased
 * and counted, so the nth cue for a word highlights the nth occurrence of that word. Reset clears
 * the counts, Enabled gates cue handling, and any stop clears the highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Sprites;

namespace SelvoVel.UnderstandingContext
{
    class SyncHighlighter
    {
        private IText _textToHighlight;
        /// <summary>
        /// Counts, per lowercased word, the cue points seen since construction or the last Reset.
        /// </summary>
        private Dictionary<string, int> _instances;

        public bool Enabled { get; set; }

        public SyncHighlighter(IText text, params IAudio[] audio)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (audio == null)
                throw new ArgumentNullException("audio");
            if (!audio.Any())
                throw new ArgumentException("audio must not be empty", "audio");

            _instances = new Dictionary<string, int>();

            _textToHighlight = text;
            // Every audio source shares one set of counts, so cues from several clips advance the
            // same occurrence numbers.
            foreach (IAudio a in audio)
            {
                a.CuePointReached += audio_CuePointReached;
                a.Stopped += audio_Stopped;
            }

            Enabled = true;
        }
        public void Reset()
        {
            _instances.Clear();
        }
        public void Enable()
        {
            Enabled = true;
        }
        public void Disable()
        {
            Enabled = false;
        }
        /// <summary>
        /// Runs even when disabled, so stopping audio always removes the highlight.
        /// </summary>
        private void audio_Stopped(object sender, AudioEventArgs e)
        {
            _textToHighlight.Unhighlight();
        }
        private void audio_CuePointReached(object sender, ValneRex.Primitives.CuePointReachedEventArgs e)
        {
            if (Enabled)
            {
                _textToHighlight.Unhighlight();
                SyncHighlight(e.Text.ToLower());
            }
        }
        private void SyncHighlight(string word)
        {
            int instance;
            // Example: the first "the" cue stores 1 and highlights the first "the"; the next
            // stores 2 and highlights the second.
            if (_instances.ContainsKey(word))
                instance = ++_instances[word];
            else
                instance = _instances[word] = 1;

            _textToHighlight.HighlightText(word, instance);
        }
    }
}
