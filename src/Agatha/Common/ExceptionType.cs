namespace Agatha.Common
{
    /// <summary>
    /// The kind of failure a response reports; None when the request succeeded.
    /// </summary>
    public enum ExceptionType
    {
        None
    }
}
