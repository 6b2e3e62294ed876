using QuaviTix;

namespace SelvoVel.FreeTheAliens
{
    /// <summary>
    /// Holds initial door properties.
    /// </summary>
    public class DoorData
    {
        /// <summary>
        /// Gets or sets which letter is attached to it.
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// Gets or sets which doors moves above/below each other.
        /// </summary>
        public int Layer { get; set; }
        /// <summary>
        /// Gets or sets the location of door on screen.
        /// </summary>
        public Point Location { get; set; }
        /// <summary>
        /// Gets or sets the relative position of letter.
        /// </summary>
        public Point LetterOffset { get; set; }
        /// <summary>
        /// Gets or sets the location where reward appears.
        /// </summary>
        public Point RewardLocation { get; set; }
        /// <summary>
        /// Gets or sets the reward layer number.
        /// </summary>
        public int RewardLayer { get; set; }
    }
}
