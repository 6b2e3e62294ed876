namespace Lanvania.Mercury
{
    /// <summary>
    /// Members take values 0 to 3 in order.
    /// </summary>
    public enum PantsType
    {
        Leggings,
        Shorts,
        Pants,
        Slimmish
    }
}
