using ValneRex.Event;

namespace ValneRex.Components
{
    /// <summary>
    /// For components whose layout may finish later than construction.
    /// </summary>
    public interface ILayoutRequired
    {
        /// <summary>
        /// Use this to tell if the object has been laid out 
        /// </summary>
        bool IsLayoutCompleted { get; }

        /// <summary>
        /// WaitEvent returned by this method will complete when the object has been laid out
        /// </summary>
        LayoutWaitEvent LayoutFinished();
    }
}
