namespace ValneRex.Framework
{
    /// <summary>
    /// Moves text, same as move graphic, just different name
    /// We inherit to not duplicate the values
    /// </summary>
    public class MoveText : MoveGraphic
    {
    }
}
