namespace Uniject
{
    /// <summary>
    /// Reads the URL the application was launched with; null when there is none.
    /// </summary>
    public interface ILaunchUrlReader
    {
        string LaunchUrl { get; }
    }
}
