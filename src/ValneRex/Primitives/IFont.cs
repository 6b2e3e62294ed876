namespace ValneRex.Primitives
{
    /// <summary>
    /// A font that text is drawn with.
    /// </summary>
    public interface IFont
    {
    }
}
