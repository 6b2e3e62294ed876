namespace ValneRex.Enum
{
    /// <summary>
    /// Specifies the level of caching for FileResource objects
    /// </summary>
    public enum CachingMode
    {
        /// <summary>
        /// Streaming does not explicitly store any data on the client.
        /// The http protocol may choose to cache some files anyway.
        /// </summary>
        Streaming,
        /// <summary>
        /// Cache any files requested by the client up to the limit
        /// of the size allocated to cache. LRU eviction.
        /// </summary>
        CacheAsYouGo,
        /// <summary>
        /// Locally cache all sprites from the "Content/Downloads"
        /// folder. If your internet is connected at startup,
        /// this list will be updated to point at the latest server
        /// files.
        /// </summary>
        PreCache,
        Smart,
        PreCacheAll,
        Stream
    }
}
