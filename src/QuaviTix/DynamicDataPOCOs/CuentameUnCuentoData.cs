using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	/// <summary>
	/// One story: a title page, a list of pages and two phrases. Outside code names the nested
	/// types as CuentameUnCuentoData.Page and so on.
	/// </summary>
	public class CuentameUnCuentoData
	{
        public int Dataset {get; set;}

        /// <summary>
        /// The story's pages
        /// </summary>
        public List<Page> Pages { get; private set; }

        /// <summary>
        /// Contains the info for populating the text boxes on the story's title page
        /// </summary>
        public TitlePageInfo TitlePage { get; set; }

        public string Phrase1 { get; set; }

        public string Phrase2 { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CuentameUnCuentoData()
        {
            // Pages has a private setter, so this is its only assignment, and callers add pages to
            // this same list.
            Pages = new List<Page>();
            // TitlePage starts as an empty object so its fields can be set without a null check,
            // but its setter can still replace it.
            TitlePage = new TitlePageInfo();
        }
        /// <summary>
        /// Only the title text is stored here. The author and illustrator entries carry positions
        /// but no text.
        /// </summary>
        public class TitlePageInfo
        {
            public string Title { get; set; }
            public Point TitleLocation { get; set; }
            public Point TitleHighlightLocation { get; set; }
            public Point AuthorLocation { get; set; }
            public Point AuthorHighlightLocation { get; set; }
            public Point IllustratorLocation { get; set; }
            public Point IllustratorHighlightLocation { get; set; }
        }

        public class Page
        {
            /// <summary>
            /// The page number
            /// </summary>
            public int PageNumber { get; set; }

            /// <summary>
            /// If this page has a connecting puzzle at the bottom, this contains its X & Y
            /// coordinates
            /// </summary>
            public Point? PageDropboxLocation { get; set; }

            /// <summary>
            /// The page's text boxes (they have to be read in order)
            /// </summary>
            public List<string> TextBoxes { get; set; }

            /// <summary>
            /// The X & Y coordinates of the page's text boxes
            /// </summary>
            public List<Point> TextBoxLocations { get; set; }

            /// <summary>
            /// The width of each text box
            /// </summary>
            public List<double> TextWidths { get; set; }

            /// <summary>
            /// The height of each text box
            /// </summary>
            public List<double> TextHeights { get; set; }

            /// <summary>
            /// The font family of each text box
            /// </summary>
            public string TextFontFamily { get; set; }

            /// <summary>
            /// The color used for this page's text boxes
            /// </summary>
            public Color TextColor { get; set; }

            /// <summary>
            /// The color of each text box
            /// </summary>
            public List<Color> TextColors { get; set; }

            /// <summary>
            /// The highlight color used for this page's text boxes
            /// </summary>
            public Color TextHighlightColor { get; set; }

            /// <summary>
            /// The sizes of each of the current page's text boxes
            /// </summary>
            public List<double> TextSizes { get; set; }

            /// <summary>
            /// Dictionary of the hotspots on this page, with the hotspot name as the key
            /// </summary>
            public Dictionary<string, PageHotspot> Hotspots { get; set; }

            /// <summary>
            /// Only Hotspots is created here; the per-box lists and the font family stay null until
            /// they are assigned. Adding a hotspot name that is already present with Add throws
            /// ArgumentException.
            /// </summary>
            public Page() { Hotspots = new Dictionary<string, PageHotspot>(); }
        }

        public class PageHotspot
        {
            /// <summary>
            /// The name of the hotspot
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Name is also used as the key in Page.Hotspots, and nothing here keeps the key and
            /// Name equal.
            /// </summary>
            public string AudioName { get; set; }

            /// <summary>
            /// A unique integer for this hotspot
            /// </summary>
            public int Number { get; set; }

            /// <summary>
            /// The X & Y coordinates where the hotspot should appear
            /// </summary>
            public Point Location { get; set; }

            /// <summary>
            /// If the hotspot has a highlight graphic, to display when the hotspot is active, set
            /// this flag to true (and set HighlightLocation)
            /// </summary>
            public bool HasHighlightGraphic { get; set; }

            /// <summary>
            /// The X & Y coordinates for the position of the hotspot's highlight graphic, if it has
            /// one
            /// </summary>
            public Point? HighlightLocation { get; set; }
        }
	}
}
