using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.ActivityMenu
{
    /// <summary>
    /// A tile of the activity menu for one display item: a background sprite with texts on it.
    /// Subclasses make the background (and their images) and queue the downloads in WaitEvents.
    /// Initialize stretches each text across its parent, less the shading compensation, and
    /// counts the texts placed above the tile as its header. Place, size and visibility are the
    /// background's.
    /// </summary>
    public abstract class ActivityMenuItem : IDisposable
    {
        private readonly ITextFactory _textFactory;
        private readonly List<IText> _texts = new List<IText>();
        private ActivityMenu_DisplayItem _displayItem;

        protected ActivityMenuItem(ITextFactory textFactory)
        {
            _textFactory = textFactory;
            WaitEvents = new List<WaitEvent>();
        }

        public ISprite Background { get; protected set; }

        public ISprite BackgroundSprite
        {
            get { return Background; }
        }

        /// <summary>
        /// The downloads the tile waits for before it is shown.
        /// </summary>
        public List<WaitEvent> WaitEvents { get; private set; }

        /// <summary>
        /// The texts Initialize lays out, in the order they were added.
        /// </summary>
        public List<IText> Texts
        {
            get { return _texts; }
        }

        /// <summary>
        /// The part of the parent's width, shared between both sides, that a text leaves free for
        /// the tile's shading.
        /// </summary>
        public double TextShadingCompensationRate { get; set; }

        /// <summary>
        /// How far the texts reach above the tile.
        /// </summary>
        public double HeaderHeight { get; protected set; }

        /// <summary>
        /// Setting it builds what the tile shows of the item's children.
        /// </summary>
        public ActivityMenu_DisplayItem DisplayItem
        {
            get { return _displayItem; }
            set
            {
                _displayItem = value;
                ProcessChildren();
            }
        }

        /// <summary>
        /// Makes a heading text the tile's sprite, for a tile that holds only texts.
        /// </summary>
        public string SetHeadingText
        {
            set
            {
                var heading = _textFactory.Create(value);
                heading.SetColor(ActivityMenu.ItemFontColor);
                heading.FontSize = ActivityMenu.HeaderFontSize;
                Background = heading;
            }
        }

        public virtual bool Visible
        {
            get { return Background.Visible; }
            set { Background.Visible = value; }
        }

        public virtual double Width
        {
            get { return Background.Width; }
            set { Background.Width = value; }
        }

        public virtual double Height
        {
            get { return Background.Height; }
            set { Background.Height = value; }
        }

        public virtual Point Location
        {
            get { return Background.Location; }
            set { Background.Location = value; }
        }

        /// <summary>
        /// Whether the tile takes presses itself; the menu's panel takes them when it does not.
        /// </summary>
        public bool IsClickable
        {
            get { return Background.IsClickable; }
            set
            {
                if (value)
                {
                    Background.Enable();
                }
                else
                {
                    Background.Disable();
                }
            }
        }

        /// <summary>
        /// Bounds a drag of the tile to the tile's own rectangle, so that it stays in place.
        /// </summary>
        public void ApplyDraggingRectangle()
        {
            Background.Dragging.Rect = new Rect(Location.X, Location.Y, Width, Height);
        }

        public virtual bool HitTest(Point point)
        {
            return Background.HitTest(point);
        }

        /// <summary>
        /// Adds a text at the point of the parent (the background when none is given). A text left
        /// out of the layout keeps the width it is given.
        /// </summary>
        public IText AddText(Point startPoint, string text, Color color, int fontSize, TextAlignment horizontalAlignment = TextAlignment.Left,
            VerticalContentAlignment verticalContentAlignment = VerticalContentAlignment.Top, FontFamily fontFamily = default(FontFamily),
            ISprite parent = null, bool layOut = true)
        {
            var textSprite = _textFactory.Create(text, parent ?? Background);
            textSprite.Location = startPoint;
            textSprite.SetColor(color);
            textSprite.FontSize = fontSize;
            textSprite.TextAlignment = horizontalAlignment;
            textSprite.VerticalContentAlignment = verticalContentAlignment;
            textSprite.FontFamily = fontFamily;

            if (layOut)
            {
                _texts.Add(textSprite);
            }
            return textSprite;
        }

        public virtual void Initialize(int width, int height)
        {
            foreach (var text in _texts)
            {
                var parentWidth = text.ParentSprite.Width;
                text.Width = parentWidth - text.Location.X * 2 - parentWidth * TextShadingCompensationRate;
                text.Location = new Point(text.X + parentWidth * TextShadingCompensationRate / 2, text.Y);

                if (text.VerticalContentAlignment == VerticalContentAlignment.Stretch)
                {
                    text.Height = text.ParentSprite.Height - text.Location.Y;
                }

                if (-text.Y > HeaderHeight)
                {
                    HeaderHeight = -text.Y;
                }
            }
        }

        /// <summary>
        /// Fits the graphic, keeping its aspect ratio, into the tile's space between the texts in
        /// its upper half and those in its lower half, and centres it there.
        /// </summary>
        protected void SizeAndPlaceGraphicBetweenText(IGraphic graphic, int width, int height)
        {
            double top = 0;
            double bottom = height;
            foreach (var text in _texts)
            {
                if (text.Y < 0)
                {
                    continue;
                }

                if (text.Y < height / 2.0)
                {
                    top = Math.Max(top, text.Y + text.NaturalHeight);
                }
                else
                {
                    bottom = Math.Min(bottom, text.Y);
                }
            }

            graphic.Resize(width, bottom - top, true);
            graphic.Location = new Point((width - graphic.Width) / 2, top + (bottom - top - graphic.Height) / 2);
        }

        /// <summary>
        /// Builds what the tile shows of DisplayItem's children; a plain tile shows none.
        /// </summary>
        protected virtual void ProcessChildren()
        {
        }

        public abstract void Gray();

        public virtual void Dispose()
        {
            foreach (var text in _texts)
            {
                text.Dispose();
            }
            _texts.Clear();
            Background.Dispose();
        }
    }
}
