using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Options of a web call; each value except None is its own bit, so they combine.
    /// </summary>
    [Flags]
    public enum CallFlags
    {
        None = 0,
        Async = 1 << 0,
        Background = 1 << 1,
        Bundle = 1 << 2,
        CacheBuster = 1 << 3,
        CacheFallback = 1 << 4,
        CallNoSessionId = 1 << 5,
        EnableLogging = 1 << 6,
        ExtendedTimeout = 1 << 7,
        Important = 1 << 8,
        Interactive = 1 << 9,
        Long = 1 << 10,
        OnlineCache = 1 << 11,
        RemoveSensitiveData = 1 << 12,
        Retry = 1 << 13,
        RetryOnFailure = 1 << 14,
        RetryUntilSuccess = 1 << 15,
        RunCallbackInMainUpdateThread = 1 << 16,
        Safe = 1 << 17,
        SelfCleanUp = 1 << 18,
        Short = 1 << 19,
        Track = 1 << 20,
        WebCache = 1 << 21
    }
}
