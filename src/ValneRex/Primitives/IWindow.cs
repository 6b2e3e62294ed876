namespace ValneRex.Primitives
{
    /// <summary>
    /// A window the popup window manager shows.
    /// </summary>
    public interface IWindow
    {
    }
}
