namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// The root institution request
    /// </summary>
    [DataContract]
    public class RootInstitutionIdRequest : LanvaniaSecureRequest
    {
    }
}
