namespace ValneRex.Media
{
    /// <summary>
    /// Kind of media a media record describes.
    /// </summary>
    public enum MediaType
    {
        Graphic,
        Audio,
        Video,
        Animation,
        AssetBundle
    }
}
