namespace Lanvania.Mercury
{
    /// <summary>
    /// Members take values 0 to 2 in order.
    /// </summary>
    public enum ShirtType
    {
        TankTop,
        ShortSleeve,
        LongSleeve
    }
}
