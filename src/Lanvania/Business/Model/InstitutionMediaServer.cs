namespace Lanvania.Business.Model
{
    /// <summary>
    /// A media server an institution's clients download media from, with the kind of server it
    /// is.
    /// </summary>
    public class InstitutionMediaServer
    {
        /// <summary>
        /// The kinds of media server; stored in Type as a byte.
        /// </summary>
        public enum ServerType : byte
        {
            Information
        }

        /// <summary>
        /// Only used for serialization.
        /// </summary>
        public InstitutionMediaServer()
        {
        }

        public InstitutionMediaServer(string url, byte type)
        {
            Url = url;
            Type = type;
        }

        public string Url { get; set; }

        public byte Type { get; set; }

        /// <summary>
        /// Servers with a lower number are tried first.
        /// </summary>
        public byte Priority { get; set; }
    }
}
