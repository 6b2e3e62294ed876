namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common;
    using Agatha.Common.Attributes;

    /// <summary>
    /// The base of every response from the services.
    /// </summary>
    [DataContract]
    public class LanvaniaResponse : Response
    {
    }
}
