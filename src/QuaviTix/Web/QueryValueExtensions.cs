namespace QuaviTix.Web
{
    public static class QueryValueExtensions
    {
        /// <summary>
        /// The value as an int, or null when it is not a whole number, e.g. a query's "dataset=3"
        /// gives 3 and "dataset=x" gives null.
        /// </summary>
        public static int? TryConvertToInt(this string value)
        {
            int result;
            return int.TryParse(value, out result) ? (int?)result : null;
        }
    }
}
