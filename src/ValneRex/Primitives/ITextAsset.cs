namespace ValneRex.Primitives
{
    /// <summary>
    /// A text or binary asset.
    /// </summary>
    public interface ITextAsset
    {
        byte[] Bytes { get; }

        string Text { get; }
    }
}
