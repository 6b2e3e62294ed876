using System;

namespace ValneRex.Components
{
    /// <summary>
    /// What this book should do combining possible demands of all curriculum
    /// </summary>
    [Flags]
    public enum BookOperations
    {
        /// <summary>
        /// Zero means no operations; test a flag with (ops &amp; flag) != 0, since HasFlag(None) is
        /// always true.
        /// </summary>
        None = 0,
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
        EnableHotSpots = 4096
    }
}
