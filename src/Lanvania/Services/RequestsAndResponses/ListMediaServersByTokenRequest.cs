namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// Gets a list of media servers for an institution using a token
    /// </summary>
    [DataContract]
    public class ListMediaServersByTokenRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The token for the institution
        /// </summary>
        private byte[] TokenField;

        /// <summary>
        /// Gets or sets the token which can be used to get the media servers associated with the token. 
        /// </summary>
        /// <value>
        /// The integration token.
        /// </value>
        public byte[] Token
        {
            get
            {
                // The token is opaque bytes held by reference. The XmlSerializer writes a byte
                // array as base64 text.
                return TokenField;
            }

            set
            {
                TokenField = value;
            }
        }
    }
}
