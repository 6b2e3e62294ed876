namespace ValneRex.Enum
{
    /// <summary>
    /// The three steps of a state written as initialise, run and end: a state's switch names its
    /// interactions 0, 1 and 2 by these.
    /// </summary>
    public enum InteractionType
    {
        StateHandlerInitialize = 0,
        StateHandlerGameLogic = 1,
        StateHandlerTerminate = 2
    }
}
