namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common;
    using Agatha.Common.Attributes;

    /// <summary>
    /// The base of every request to the services.
    /// </summary>
    [DataContract]
    public class LanvaniaRequest : Request
    {
    }
}
