namespace ValneRex.WireEntities
{
    /// <summary>
    /// How a class group prints.
    /// </summary>
    public enum PrintOption
    {
    }
}
