using QuaviTix;

namespace SelvoVel
{
    /// <summary>
    /// One record of the common file: a media file's MD5, compression type and language (0 for
    /// none), as stored in its bytes.
    /// </summary>
    public class CommonMedia
    {
        public string MD5 { get; set; }

        public byte CompressionTypeID { get; set; }

        public byte LanguageID { get; set; }

        public ImlEntry ToIMLEntry()
        {
            return new ImlEntry
            {
                MD5 = MD5,
                CompressionType = (CompressionType)CompressionTypeID,
                Language = LanguageID != 0 ? (Language)LanguageID : (Language?)null
            };
        }
    }
}
