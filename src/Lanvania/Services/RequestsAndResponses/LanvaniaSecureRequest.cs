namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// The base of the requests that only a signed-in session may make.
    /// </summary>
    [DataContract]
    public class LanvaniaSecureRequest : LanvaniaRequest
    {
    }
}
