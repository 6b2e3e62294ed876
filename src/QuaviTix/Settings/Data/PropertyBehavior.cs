namespace QuaviTix.Settings.Data
{
    /// <summary>
    /// How a setting property's remote and local values are merged. UseRemote, the default, lets
    /// the remote value win; the KeepLocal and ReplaceLocal forms come from the matching
    /// attributes; UseLocalReplaceLocal properties are skipped by normal merges.
    /// </summary>
    public enum PropertyBehavior
    {
        UseRemote,
        UseRemoteKeepLocal,
        UseRemoteReplaceLocal,
        UseLocalReplaceLocal
    }
}
