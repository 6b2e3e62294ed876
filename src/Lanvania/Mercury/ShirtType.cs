namespace Lanvania.Mercury
{
    /// <summary>
    /// Members take values 0 to 3 in order.
    /// </summary>
    public enum ShirtType
    {
        TankTop,
        ShortSleeve,
        LongSleeve,
        SSlimS
    }
}
