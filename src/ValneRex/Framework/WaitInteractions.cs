namespace ValneRex.Framework
{
    /// <summary>
    /// Interaction numbers with a meaning of their own. None is no step of a state: a state method
    /// sees it only when it is run while a wait is pending, with IStateManager.WaitInteraction
    /// telling which step is waiting.
    /// </summary>
    public static class WaitInteractions
    {
        public const int None = -1;
    }
}
