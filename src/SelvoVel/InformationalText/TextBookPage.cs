/*
 * Represents one book page as a rectangle sprite initialized with the parent book's background,
 * with Visible and ZIndex passed straight through to that sprite. The constructor starts the page
 * blank, off-screen and at z-index -1, and PlacePage later moves it to a side-based default spot
 * or a given point. Enable and Disable do nothing here and are left for subclasses to override.
 */
using System;
using ValneRex.Sprites;
using QuaviTix;


namespace SelvoVel.InformationalText
{
    public class TextBookPage
    {
        public IRectangleSprite Background { get; private set;}
        protected Activity Activity;
        protected TextBook ParentBook;
        public Side Side {get; protected set;}
        public ContentType Type { get; protected set; }
        public TextBookPage SiblingPage;
        public bool Visible { get { return Background.Visible; } set { Background.Visible = value; } }
        public int ZIndex { get { return Background.ZIndex; } set { Background.ZIndex = value; } }
        /// <summary>
        /// Enable and Disable here never change this flag; only the IsEnabled setter does.
        /// </summary>
        bool isEnabled;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public virtual void Enable()
        { }

        public virtual void Disable()
        { }

        public TextBookPage(Activity act, TextBook parentBook, Side side, TextBookPage sibling = null, double width = 355d, double height= 547d)
        {
            this.Activity = act;
            this.ParentBook = parentBook;
            this.Side = side;
            this.SiblingPage = sibling;
                        
            // parentBook must not be null, since its Background is read here.
            Background = act.InitializeRectangleSprite(this.ParentBook.Background);
            //off-screen, behind the book
            Background.Location = new Point(-10000,-10000);
            Background.Width = width;
            Background.Height = height;
            this.Type = ContentType.Blank;
            // Must come after Background is assigned, because the ZIndex setter writes to
            // Background.
            ZIndex = -1;
        }
        /// <summary>
        /// Figure out the placement of the page; if loc is given, use it
        /// </summary>
        /// <param name="loc">the location to use instead of the default for the page's side</param>
        public void PlacePage(Point? loc = null)
        {
            //what is the location of the background?
            if (!loc.HasValue)
            {
                // Only Side.Left gets the left default; any other Side value gets the right one.
                Background.Location = this.Side == Side.Left ? PageDefaults.DEFAULT_LEFT_PAGE_UL : PageDefaults.DEFAULT_RIGHT_PAGE_UL;
            }
            else
            {
                Background.Location = loc.Value;
            }
        }
    }
}
