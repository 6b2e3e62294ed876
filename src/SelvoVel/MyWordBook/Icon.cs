using ValneRex.Sprites;

namespace SelvoVel.MyWordBook
{
    /// <summary>
    /// Plain data holder for one word tile; fields are only stored and returned, and the getters
    /// never load anything from the name strings.
    /// </summary>
    public class Icon
    {
        #region Fields

        private IGraphic _image;

        private IAnimation _iAnimation;

        private string _name;

        /// <summary>
        /// Each graphic has a matching name string; the two are independent fields, so changing one
        /// does not update the other.
        /// </summary>
        private IGraphic _backgroundGraphic;

        private string _backgroundGraphicName;

        private IGraphic _frameGraphic;

        private string _frameGraphicName;

        private IGraphic _frameHighlight;

        private string _frameHighlightName;

        /// <summary>
        /// No code here keeps this flag in step with Image or IAnimation; whoever fills the icon
        /// has to set it to match the member that was assigned.
        /// </summary>
        private bool _isAnimation;

        /// <summary>
        /// The raw text is kept apart from the IText sprite that shows it, and assigning one leaves
        /// the other unchanged.
        /// </summary>
        private string _displayTextString;

        private IText _displayText;

        /// <summary>
        /// The two sentence clips, each with a name, are separate members with no ordering or
        /// pairing enforced here.
        /// </summary>
        private IAudio _sentence1Audio;

        private string _sentence1AudioName;

        private IAudio _sentence2Audio;

        private string _sentence2AudioName;

        /// <summary>
        /// Outline drawn around the tile, as distinct from FrameGraphic and FrameHighlight, which
        /// are image graphics.
        /// </summary>
        private IRectangleSprite _frameRectangle;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public IGraphic Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// Used in place of Image when the tile is animated; both can be set at once because
        /// nothing here clears either.
        /// </summary>
        public IAnimation IAnimation
        {
            get { return _iAnimation; }
            set { _iAnimation = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the background graphic.
        /// </summary>
        /// <value>
        /// The background graphic.
        /// </value>
        public IGraphic BackgroundGraphic
        {
            get { return _backgroundGraphic; }
            set { _backgroundGraphic = value; }
        }

        /// <summary>
        /// Gets or sets the name of the background graphic.
        /// </summary>
        /// <value>
        /// The name of the background graphic.
        /// </value>
        public string BackgroundGraphicName
        {
            get { return _backgroundGraphicName; }
            set { _backgroundGraphicName = value; }
        }

        /// <summary>
        /// Gets or sets the frame graphic.
        /// </summary>
        /// <value>
        /// The frame graphic.
        /// </value>
        public IGraphic FrameGraphic
        {
            get { return _frameGraphic; }
            set { _frameGraphic = value; }
        }

        /// <summary>
        /// Gets or sets the name of the frame graphic.
        /// </summary>
        /// <value>
        /// The name of the frame graphic.
        /// </value>
        public string FrameGraphicName
        {
            get { return _frameGraphicName; }
            set { _frameGraphicName = value; }
        }

        /// <summary>
        /// Graphic for the highlighted state of the tile frame, held beside the normal
        /// FrameGraphic.
        /// </summary>
        public IGraphic FrameHighlight
        {
            get { return _frameHighlight; }
            set { _frameHighlight = value; }
        }

        public string FrameHighlightName
        {
            get { return _frameHighlightName; }
            set { _frameHighlightName = value; }
        }
        
        public bool IsAnimation
        {
            get { return _isAnimation; }
            set { _isAnimation = value; }
        }

        /// <summary>
        /// Gets or sets the display text.
        /// </summary>
        /// <value>
        /// The display text.
        /// </value>
        public string DisplayTextString
        {
            get { return _displayTextString; }
            set { _displayTextString = value; }
        }

        /// <summary>
        /// Gets or sets the display text.
        /// </summary>
        /// <value>
        /// The display text.
        /// </value>
        public IText DisplayText
        {
            get { return _displayText; }
            set { _displayText = value; }
        }

        public IAudio Sentence1Audio
        {
            get { return _sentence1Audio; }
            set { _sentence1Audio = value; }
        }
        
        public string Sentence1AudioName
        {
            get { return _sentence1AudioName; }
            set { _sentence1AudioName = value; }
        }

        public IAudio Sentence2Audio
        {
            get { return _sentence2Audio; }
            set { _sentence2Audio = value; }
        }

        public string Sentence2AudioName
        {
            get { return _sentence2AudioName; }
            set { _sentence2AudioName = value; }
        }

        /// <summary>
        /// Gets or sets the frame.
        /// </summary>
        /// <value>
        /// The frame.
        /// </value>
        /// <remarks>The frame is the outline that surrounds a tile</remarks>
        public IRectangleSprite FrameRectangle
        {
            get { return _frameRectangle; }
            set { _frameRectangle = value; }
        }
        #endregion
    }
}
