namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// Asks the engine whether single sign on is set up, and where its dispatcher page is
    /// </summary>
    [DataContract]
    public class SingleSignOnDetailsRequest : LanvaniaRequest
    {
    }
}
