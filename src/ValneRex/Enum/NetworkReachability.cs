namespace ValneRex.Enum
{
    /// <summary>
    /// Values by position: 0, 1 and 2 as the member comments show.
    /// </summary>
    public enum NetworkReachability
    {
        /// <summary>
        /// 0: Network is not reachable.
        /// </summary>
        NotReachable,
        /// <summary>
        /// 1: This is unused in this implementation since the network will always return false
        /// if the host is reached by this mechanism.
        /// </summary>
        ReachableViaCarrierDataNetwork,
        /// <summary>
        /// 2: Network is reachable and the host is reachable on the local network.
        /// </summary>
        ReachableViaLocalAreaNetwork,
    };
}
