using QuaviTix;

namespace SelvoVel.SlingshotTemplate
{
    /// <summary>
    /// Defines the data about a graphic.
    /// </summary>
    public struct GraphicData
    {
        /// <summary>
        /// The name of the image.
        /// </summary>
        public string Name;

        /// <summary>
        /// The location of the
        /// graphic.
        /// </summary>
        public Point Location;

        /// <summary>
        /// The ZIndex of the graphic.
        /// </summary>
        public int ZIndex;
    }
}
