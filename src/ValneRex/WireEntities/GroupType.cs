namespace ValneRex.WireEntities
{
    /// <summary>
    /// The kind of a class group.
    /// </summary>
    public enum GroupType
    {
    }
}
