namespace ValneRex.Sprites
{
    /// <summary>
    /// A sprite that a component shows for one of its parts.
    /// </summary>
    public interface ISpriteShell : ISprite
    {
    }
}
