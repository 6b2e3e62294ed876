namespace Lanvania.Mercury
{
    /// <summary>
    /// An object supporting pausing.
    /// </summary>
    public interface IPauseable
    {
		/// <summary>
		/// Pause and Unpause are expected to come in matching pairs.
		/// </summary>
		void Pause();
        void Unpause();
    }
}
