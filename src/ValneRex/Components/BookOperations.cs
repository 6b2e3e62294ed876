/*
 * A [Flags] enum backed by long that combines the book behaviours requested by all curricula into
 * one bit set. Each member is a distinct power of two, from 2^0 to 2^48, so members can be OR-ed
 * together and tested with a mask.
 */
using System;

namespace ValneRex.Components
{
    /// <summary>
    /// What this book should do combining possible demands of all curriculum
    /// </summary>
    [Flags]
    public enum BookOperations : long
    {
        /// <summary>
        /// Zero means no operations; test a flag with (ops &amp; flag) != 0, since HasFlag(None) is
        /// always true.
        /// </summary>
        None = 0,
        /// <summary>
        /// Values from here through 4096 are written as decimal powers of two; each sets one bit.
        /// </summary>
        FindWordMode = 1,
        NarratePageWhenPageLoads = 2,
        UsingListenToStoryMedia = 4,
        EnableAudioForEveryWord = 8,
        EnableGlossaryWords = 16,
        UsingRecordModeMedia = 32,
        UsingReadModeMedia = 64,
        DisableCover = 128,
        EnableAudioForEveryLine = 256,
        TouchScreenMode = 512,
        MakeAllWordsClickable = 1024,
        MakePunctuationClickable = 2048,
        EnableHotSpots = 4096,
        /// <summary>
        /// Shift notation picks up where the decimals end: 1L &lt;&lt; 13 is 8192, twice 4096.
        /// </summary>
        Glossary = 1L << 13,
        NavigateWithinCurrentPage = 1L << 14,
        Record = 1L << 15,
        AllWordsClickable = 1L << 16,
        AutoAdvance = 1L << 17,
        AutoHighlightWordsAsTheyAreTapped = 1L << 18,
        ConfirmAndReadInfant = 1L << 19,
        DefinePageBreaks = 1L << 20,
        DownloadHotspots = 1L << 21,
        DownloadLineMedia = 1L << 22,
        FindWord = 1L << 23,
        ListenOnly = 1L << 24,
        Paginate = 1L << 25,
        PunctuationIsClickable = 1L << 26,
        Read = 1L << 27,
        Tap = 1L << 28,
        All = 1L << 29,
        AudioNavButtons = 1L << 30,
        BlinkingPageTurnIndicatorOnLeft = 1L << 31,
        /// <summary>
        /// This is the first bit past 32, which fits only because the base type is long; an int
        /// shift would wrap, since 1 &lt;&lt; 32 on an int gives 1.
        /// </summary>
        BookDisableVideoHintIfNotStartable = 1L << 32,
        BookTouchScreenMode = 1L << 33,
        CanInterruptAudio = 1L << 34,
        DisplayRhymes = 1L << 35,
        HighlightRhymingPhrases = 1L << 36,
        HighlightRhymingWords = 1L << 37,
        Highlighting = 1L << 38,
        IconicModeToggle = 1L << 39,
        NoAudioNavigation = 1L << 40,
        NoGlossary = 1L << 41,
        NoLineReading = 1L << 42,
        Page = 1L << 43,
        ScreenTouch = 1L << 44,
        SentenceClick = 1L << 45,
        TrackWordRangeReadAsOneStretch = 1L << 46,
        WordClick = 1L << 47,
        WordHighlight = 1L << 48
    }
}
