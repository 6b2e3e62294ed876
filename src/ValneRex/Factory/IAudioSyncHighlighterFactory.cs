/*
 * Pairs text with either one audio or an audio sequence so the text can be highlighted in sync
 * with it. Overloads add named cue points, custom delimiter characters, or, for sequences only, a
 * start index.
 */
using ValneRex.Components;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IAudioSyncHighlighterFactory
    {
        IAudioSyncHighlighter Create(IAudio audio, IText text);
        IAudioSyncHighlighter Create(IAudio audio, IText text, bool isCuePointsNamed);
        IAudioSyncHighlighter Create(IAudio audio, IText text, char[] delimeters, bool isCuePointsNamed);
        IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text);
        IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text, bool isCuePointsNamed);
        IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text, bool isCuePointsNamed, int startIndex);
        IAudioSyncHighlighter Create(AudioSequence audioSequence, IText text, char[] delimeters, bool isCuePointsNamed);
    }
}
