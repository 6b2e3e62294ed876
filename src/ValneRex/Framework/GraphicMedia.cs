using ValneRex.Enum;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines instance of a graphic media
    /// </summary>
    public class GraphicMedia : DisplayedMedia
    {
        /// <summary>
        /// Null until assigned; holds a key or name string, not a loaded graphic.
        /// </summary>
        private string highlightGraphic;

        /// <summary>
        /// Defines the highlight graphic for the graphic
        /// </summary>
        public string HighlightGraphic
        {
            get { return this.highlightGraphic; }
            set { this.highlightGraphic = value; }
        }
    }
}
