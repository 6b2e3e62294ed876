namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// The engine's answer to a student starting a session
    /// </summary>
    [DataContract]
    public class StartStudentResponse : LanvaniaResponse
    {
        /// <summary>
        /// Gets or sets the token of the student's session, which later requests (such as the
        /// media server list) carry.
        /// </summary>
        public byte[] Token { get; set; }
    }
}
