/*
 * Holds one record for LookupFileWriter; DataSet uses -32768 instead of null for no dataset, and
 * Language is an int written as 0 when missing.
 */
namespace QuaviTix
{
    public class MediaLookupRecord
    {
        public MediaLookupRecord()
        {
        }


        public short DataSet { get; set; }
        public CompressionType CompressionType { get; set; }
        public string MediaName { get; set; }
        public int Priority { get; set; }
        public string Md5 { get; set; }
        public int? Language { get; set; }
        public bool HasCuePoints { get; set; }
        public int FileSize { get; set; }
        public short? Width { get; set; }
        public short? Height { get; set; }
        public string Skill { get; set; }
    }
}
