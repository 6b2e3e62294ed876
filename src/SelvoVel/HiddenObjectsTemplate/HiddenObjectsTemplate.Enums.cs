
namespace SelvoVel.HiddenObjectsTemplate
{
    /// <summary>
    /// HintType describes what kind of hint text has been selected.
    /// </summary>
    public enum HintType { None, Fade, Sprite };

    /// <summary>
    /// HiddenObjectType describes what kind of graphic has been selected.
    /// </summary>
    public enum HiddenObjectType 
    { 
        /// <summary>
        /// Describes a regular image.
        /// </summary>
        Normal = 0, 
        /// <summary>
        /// Describes an animated image.
        /// </summary>
        Animated = 1, 
        /// <summary>
        /// Describes the text.
        /// </summary>
        Text = 2 
    };
}
