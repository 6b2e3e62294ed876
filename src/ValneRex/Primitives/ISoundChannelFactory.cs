namespace ValneRex.Primitives
{
    /// <summary>
    /// Creates sound channels.
    /// </summary>
    public interface ISoundChannelFactory
    {
        /// <summary>
        /// Creates a new channel; the name tells its game object apart.
        /// </summary>
        ISoundChannel Create(string name);
    }
}
