namespace SelvoVel.Framework
{
    /// <summary>
    /// State numbers that belong to the state manager rather than to an activity.
    /// </summary>
    public static class State
    {
        /// <summary>
        /// What StateManager.State reports before Start picks an activity's first state and after
        /// the run is disposed. No activity declares a [State] with this number.
        /// </summary>
        public const int Begin = -1;
    }
}
