using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;

namespace ValneRex.Factory
{
    /// <summary>
    /// Holds the image names for one resizable box in three states. Normal and gray each have nine
    /// pieces: four corners, four edges and a middle fill. The highlighted state has only eight,
    /// with no fill of its own.
    /// </summary>
    public class ResizableBoxData
    {
        /// <summary>
        /// Media set from which the image names below are loaded. The names are stored as plain
        /// strings, so nothing here checks that they exist in this set.
        /// </summary>
        public IMediaSet MediaSet { get; set; }

        public string TopLeftCornerLine { get; set; }

        public string TopLine { get; set; }

        public string TopRightCornerLine { get; set; }

        public string RightLine { get; set; }

        public string BottomRightCornerLine { get; set; }
        
        public string BottomLine { get; set; }

        public string BottomLeftCornerLine { get; set; }

        public string LeftLine { get; set; }

        /// <summary>
        /// Fill for the normal state. The highlighted state has no fill property, and the gray
        /// state has its own.
        /// </summary>
        public string MiddleFill { get; set; }

        public string TopLeftCornerHi { get; set; }

        public string TopHi { get; set; }

        public string TopRightCornerHi { get; set; }

        public string RightHi { get; set; }

        public string BottomRightCornerHi { get; set; }
        
        public string BottomHi { get; set; }

        public string BottomLeftCornerHi { get; set; }

        public string LeftHi { get; set; }

        public string TopLeftCornerGray { get; set; }

        public string TopGray { get; set; }

        public string TopRightCornerGray { get; set; }

        public string RightGray { get; set; }

        public string BottomRightCornerGray { get; set; }

        public string BottomGray { get; set; }

        public string BottomLeftCornerGray { get; set; }

        public string LeftGray { get; set; }

        public string MiddleFillGray { get; set; }

        /// <summary>
        /// Top left corner of the box, not its center.
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// Defaults to 236 when the constructor is called without a width. Any value is stored as
        /// given, including zero or negative.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Defaults to 75 when the constructor is called without a height.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Null when no parent sprite is given to the constructor.
        /// </summary>
        public ISprite Parent { get; set; }
        
		/// <summary>
		/// Constructor to create new ResizableBoxData
		/// </summary>
		/// <param name="mediaSet">Media Set to be used to load medias</param>
		/// <param name="topLeftCornerLine">Media name for the top left corner line of the bounding box</param>
		/// <param name="topLine">Media name for the top line of the bounding box</param>
		/// <param name="topRightCornerLine">Media name for the top right corner line of the bounding box</param>
		/// <param name="rightLine">Media name for the right line of the bounding box</param>
		/// <param name="bottomRightCornerLine">Media name for the bottom right line of the bounding box</param>
		/// <param name="bottomLine">Media name for the bottom line of the bounding box</param>
		/// <param name="bottomLeftCornerLine">Media name for the bottom left line of the bounding box</param>
		/// <param name="leftLine">Media name for the left line of the bounding box</param>
		/// <param name="middleFill">Media name for the fill in the middle of the bounding box</param>
		/// <param name="topLeftCornerHi">Media name for the hi state top left corner line of the bounding box</param>
		/// <param name="topHi">Media name for the hi state top line of the bounding box</param>
		/// <param name="topRightCornerHi">Media name for the hi state top right corner line of the bounding box</param>
		/// <param name="rightHi">Media name for the hi state right line of the bounding box</param>
		/// <param name="bottomRightCornerHi">Media name for the hi state bottom right line of the bounding box</param>
		/// <param name="bottomHi">Media name for the hi state bottom line of the bounding box</param>
		/// <param name="bottomLeftCornerHi">Media name for the hi state bottom left line of the bounding box</param>
		/// <param name="leftHi">Media name for the hi state left line of the bounding box</param>
		/// <param name="topLeftCornerGray">Media name for the gray state top left corner line of the bounding box</param>
		/// <param name="topGray">Media name for the gray state top line of the bounding box</param>
		/// <param name="topRightCornerGray">Media name for the gray state top right corner line of the bounding box</param>
		/// <param name="rightGray">Media name for the gray state right line of the bounding box</param>
		/// <param name="bottomRightCornerGray">Media name for the gray state bottom right line of the bounding box</param>
		/// <param name="bottomGray">Media name for the gray state bottom line of the bounding box</param>
		/// <param name="bottomLeftCornerGray">Media name for the gray state bottom left line of the bounding box</param>
		/// <param name="leftGray">Media name for the gray state left line of the bounding box</param>
		/// <param name="middleFillGray">Media name for the gray state fill in the middle of the bounding box</param>
		/// <param name="location">Top left corner co-ordinate of the box</param>
		/// <param name="width">Width of the box</param>
		/// <param name="height">Height of the box</param>
		/// <param name="parent">Parent sprite the box is attached to</param> 
        public ResizableBoxData(
            IMediaSet mediaSet,
            string topLeftCornerLine, string topLine, string topRightCornerLine, string rightLine,
            string bottomRightCornerLine, string bottomLine, string bottomLeftCornerLine, string leftLine, string middleFill,
            string topLeftCornerHi, string topHi, string topRightCornerHi, string rightHi,
            string bottomRightCornerHi, string bottomHi, string bottomLeftCornerHi, string leftHi,
            string topLeftCornerGray, string topGray, string topRightCornerGray, string rightGray,
            string bottomRightCornerGray, string bottomGray, string bottomLeftCornerGray, string leftGray, string middleFillGray,
            Point location, 
            double width=236, double height=75, ISprite parent=null)
        {
            // Every argument is stored exactly as passed, with no null or range checks. All
            // properties stay settable afterwards, so a caller may change any image name or size
            // after construction.
            MediaSet = mediaSet;

            TopLeftCornerLine = topLeftCornerLine;
            TopLine = topLine;
            TopRightCornerLine = topRightCornerLine;
            RightLine = rightLine;
            BottomRightCornerLine = bottomRightCornerLine;
            BottomLine = bottomLine;
            BottomLeftCornerLine = bottomLeftCornerLine;
            LeftLine = leftLine;
            MiddleFill = middleFill;

            // Only eight highlighted pieces are assigned here, because there is no highlighted
            // middle fill.
            TopLeftCornerHi = topLeftCornerHi;
            TopHi = topHi;
            TopRightCornerHi = topRightCornerHi;
            RightHi = rightHi;
            BottomRightCornerHi = bottomRightCornerHi;
            BottomHi = bottomHi;
            BottomLeftCornerHi = bottomLeftCornerHi;
            LeftHi = leftHi;

            // The gray set repeats the normal layout, including its own middle fill.
            TopLeftCornerGray = topLeftCornerGray;
            TopGray = topGray;
            TopRightCornerGray = topRightCornerGray;
            RightGray = rightGray;
            BottomRightCornerGray = bottomRightCornerGray;
            BottomGray = bottomGray;
            BottomLeftCornerGray = bottomLeftCornerGray;
            LeftGray = leftGray;
            MiddleFillGray = middleFillGray;

            Location = location;
            Width = width;
            Height = height;

            Parent = parent;
        }
    }
}
