namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common;
    using Agatha.Common.Attributes;

    /// <summary>
    /// Request for all the loaded setting names
    /// </summary>
    [DataContract]
    public class LoadAllSettingNamesRequest : LanvaniaRequest
    {
    }
}
