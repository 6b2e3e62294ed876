namespace ValneRex.Sprites
{
    /// <summary>
    /// A plain filled rectangle; also serves as a container for other sprites.
    /// </summary>
    public interface IRectangleSprite : ISprite, IHighlightable
    {
    }
}
