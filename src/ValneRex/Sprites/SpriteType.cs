namespace ValneRex.Sprites
{
    /// <summary>
    /// Kind of a sprite, as each sprite class reports it and as item data names it.
    /// </summary>
    public enum SpriteType
    {
        Graphic,
        Animation,
        TextInput,
        PARTICLESYSTEM,
        Text,
        Rectangle,
        Video
    }
}
