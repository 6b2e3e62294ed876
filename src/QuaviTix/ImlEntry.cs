/*
 * Holds one media entry from an IML file, where a null DataSet, Width, Height or Language means
 * absent.
 */
namespace QuaviTix
{
    public class ImlEntry
    {
        public CompressionType CompressionType { get; set; }

        public short? DataSet { get; set; }

        public int FileSize { get; set; }

        public Language? Language { get; set; }

        public string MD5 { get; set; }

        public string MediaName { get; set; }

        public string MediaSetName { get; set; }

        public int Priority { get; set; }

        public short? Width { get; set; }

        public short? Height { get; set; }

        public string Skill { get; set; }

        #region Overrides

        /// <summary>
        /// Identity rests only on MD5, so sets treat entries with equal MD5 as one; MD5 must be
        /// non-null.
        /// </summary>
        public override int GetHashCode()
        {
            return MD5.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // obj must be an ImlEntry, because the cast throws for any other type.
            return ((ImlEntry)obj).MD5 == this.MD5;
        }

        #endregion
    }
}
