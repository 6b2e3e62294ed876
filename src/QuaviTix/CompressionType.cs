namespace QuaviTix
{
    /// <summary>
    /// The kind of a media file. IML files store it as one byte, and the media cache names each
    /// file by its MD5 and this name, so the numbers and names must stay fixed.
    /// </summary>
    public enum CompressionType : byte
    {
        PNG,
        JPG,
        JPEG,
        SIL,
        TAR,
        PDF,
        OGG,
        OGV,
        MP3,
        MP4,
        MPD,
        SAB,
        MAB,
        NAB,
        WPAB,
        OAB,
        WAB,
        IAB,
        AAB,
        ZipLzma,
        Archive,
        BinaryData,
        StubFile
    }
}
