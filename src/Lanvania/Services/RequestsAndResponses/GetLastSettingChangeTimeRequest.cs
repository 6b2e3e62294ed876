namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common;
    using Agatha.Common.Attributes;

    /// <summary>
    /// Gets last change to settings table
    /// </summary>
    [DataContract]
    public class GetLastSettingChangeTimeRequest : LanvaniaRequest
    {
    }
}
