using System;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Manager;

namespace SelvoVel.InformationalText
{
    /// <summary>
    /// Wrapper for an in-textbook image that includes a caption and the image.
    /// </summary>
    public partial class TextBookImage : VisualAid, IDisposable
    {
        private const int CAPTION_FONT_SIZE = 14;
        /// <summary>
        /// Points to pixels at 96 DPI, so the 14-point caption gets a line height of 96/72 * 14 ≈
        /// 18.7 pixels.
        /// </summary>
        private const double FONT_TO_PIXEL_RATIO = 96.0 / 72.0;

        public override double Width
        {
            get { return Graphic.Width; }
        }

        public override double Height
        {
            get
            {
                // Caption is null when no caption text was given, so the height is then just the
                // graphic's.
                double captionHeight = Caption != null ? Caption.Height : 0;
                return Graphic.Height + captionHeight;
            }
        }

        /// <summary>
        /// Page location is basically the same as AbsoluteLocation
        /// with the exception of the original parent as the origin (0,0)
        /// of the coordinates, while AbsoluteLocation always has the 
        /// top left hand corner of BraneTia.Blank as the origin.
        /// </summary>
        public override Point PageLocation
        {
            get { return Graphic.Location; }
            set { Graphic.Location = value; }
        }

        public override Point AbsoluteLocation
        {
            get { return Graphic.ScreenLocation; }
        }

		public override VisualAidHorizontalAlignment Alignment { get; protected set; }

        internal IGraphic Graphic;
        internal IText Caption;

        public bool Visible
        {
            get { return Graphic.Visible; }
            set { Graphic.Visible = value; }
        }

        /// <summary>
        /// These caption events forward to Caption and throw if it is null, so only subscribe when
        /// a caption was given.
        /// </summary>
        public event EventHandler<PressEventArgs> CaptionPressBegan
        {
            add { Caption.PressBegan += value; }
            remove { Caption.PressBegan -= value; }
        }
        public event EventHandler<PressEventArgs> CaptionPressEnded
        {
            add { Caption.PressEnded += value; }
            remove { Caption.PressEnded -= value; }
        }
        public event EventHandler<PressEventArgs> CaptionPressed
        {
            add { Caption.Pressed += value; }
            remove { Caption.Pressed -= value; }
        }

        public event EventHandler<PressEventArgs> PhotoPressBegan
        {
            add { Graphic.PressBegan += value; }
            remove { Graphic.PressBegan -= value; }
        }
        public event EventHandler<PressEventArgs> PhotoPressEnded
        {
            add { Graphic.PressEnded += value; }
            remove { Graphic.PressEnded -= value; }
        }
        public event EventHandler<PressEventArgs> PhotoPressed
        {
            add { Graphic.Pressed += value; }
            remove { Graphic.Pressed -= value; }
        }

		/// <param name="image">Photograph to be displayed.</param>
		/// <param name="caption">Text on the caption.</param>
		/// <param name="rightAligned">If true, the image will be aligned to the right side of the page (otherwise, left).  The image is right-aligned by default.</param>
		public TextBookImage(Activity activity, IGraphic image, String caption, bool rightAligned = true)
        {
            // Checked first because every other member reads Graphic without a null check.
            if (image == null) throw new NullReferenceException("Graphic of TextBookImage cannot be null");
            Graphic = image;

            if (!String.IsNullOrEmpty(caption))
            {
                // The caption is parented to the graphic, 30 pixels wider and shifted 13 left, so
                // it overhangs both sides by about 15, and it sits just below the image at Y =
                // Graphic.Height.
                Caption = activity.InitializeText(caption, Graphic.Width + 30,
                                                        FONT_TO_PIXEL_RATIO * CAPTION_FONT_SIZE,
                                                        new Point(-13, Graphic.Height), Graphic, CAPTION_FONT_SIZE);

                Caption.TextAlignment = TextAlignment.Center;
                Caption.FontFamily = FontFamily.Arial;
				Caption.VerticalContentAlignment = VerticalContentAlignment.Top;
				Caption.SetHighlightColor(PageDefaults.TEXT_COLOR);
            }

			// Set after the caption so Sidebar can set it again in its own constructor.
			Alignment = rightAligned ? VisualAidHorizontalAlignment.Right : VisualAidHorizontalAlignment.Left;
        }

		/// <summary>
		/// Switch the textbook image to the new parent, maintaining its absolute location.
		/// </summary>
		/// <param name="newParent">New parent.</param>
        public void ChangeParentTo(ISprite newParent)
        {
			// Only the graphic is moved; the caption follows because it is parented to the
			// graphic.
			Graphic.ChangeParentTo(newParent, false);
        }

        public void HighlightCaption()
        {
            if (Caption != null)
            {
                Caption.Highlight();
            }

        }

        public void UnhighlightCaption()
        {
            if (Caption != null)
            {
                Caption.Unhighlight();
            }
        }

        public virtual void HighlightGraphic()
        {
            Graphic.Highlight();
        }

        public virtual void UnhighlightGraphic()
        {
            Graphic.Unhighlight();
        }

        public void StartFlashingGraphic()
        {
            Graphic.StartFlashing();
        }

        public void StopFlashingGraphic()
        {
            Graphic.StopFlashing();
        }

        public void StartFlashingCaption()
        {
            if (Caption != null)
            {
                Caption.StartFlashing();
            }
        }

        public void StopFlashingCaption()
        {
            if (Caption != null)
            {
                Caption.StopFlashing();
            }
        }

        /// <summary>
        /// Graphic is disposed before the caption that is parented to it.
        /// </summary>
        public virtual void Dispose()
        {
            Graphic.Dispose();
            if (Caption != null)
            {
                Caption.Dispose();
            }
        }
    }
}
