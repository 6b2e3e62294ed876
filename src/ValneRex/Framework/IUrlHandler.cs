namespace ValneRex.Framework
{
    /// <summary>
    /// Acts on a launch URL that concerns it (single sign on, token login, ...) and ignores others.
    /// </summary>
    public interface IUrlHandler
    {
        void HandleUrl(string url);
    }
}
