namespace Lanvania.Mercury
{
    /// <summary>
    /// Manage a group of pausable items in a scene.
    /// </summary>
    public interface IPauseableManager
    {
        /// <summary>
        /// Track an object and control paused state. 
        /// </summary>
        void Register(IPauseable pauseable);

        /// <summary>
        /// Pause all items.
        /// </summary>
        void Pause();

        /// <summary>
        /// Unpause all items.
        /// </summary>
        void Unpause();
    }
}
