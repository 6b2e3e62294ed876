namespace ValneRex.Components
{
    /// <summary>
    /// Book item whose element is a text.
    /// </summary>
    public interface ITextBookItem : IBookItem
    {
    }
}
