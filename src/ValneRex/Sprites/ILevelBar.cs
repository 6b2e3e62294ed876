namespace ValneRex.Sprites
{
    /// <summary>
    /// A bar showing a level, made by ILevelBarFactory.
    /// </summary>
    public interface ILevelBar
    {
    }
}
