namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// The response to a log request
    /// </summary>
    [DataContract]
    public class LogResponse : LanvaniaResponse
    {
    }
}
