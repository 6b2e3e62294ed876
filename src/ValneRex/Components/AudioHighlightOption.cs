/*
 * Lists ways to pair narration audio with text or sprite highlighting, from none to per-word
 * synchronization.
 */
namespace ValneRex.Components
{
    public enum AudioHighlightOption
    {
        NoHighlight,
        HighlightEntireLine,
        SyncHighlightEachWord,
        HighlightAndWait,
        BoldedText,
        SentenceWordAndNarration,
        Synchronized,
        AudioOnly,
        HighlightTextAndSprites,
        None,
        Sound,
        Yes
    }
}
