/*
 * Names horizontal regions Left, Center and Right, numbered 0 to 2.
 */
namespace QuaviTix.DynamicDataPOCOs
{
    public enum RegionLocation
    {
        Left,
        Center,
        Right,
        /// <summary>
        /// Middle shares Center's value 1, so the two compare equal.
        /// </summary>
        Middle = Center
    }
}
