/*
 * A tile made of a background graphic, tinted neutral gray, with an optional icon and corner image
 * as its children. The download of each graphic is queued in WaitEvents. Initialize sizes the
 * background, fits the icon when the background is a mask, positions the corner image, then runs
 * base initialization. Gray affects the background and icon, while Dispose releases the base, the
 * icon and the corner image.
 */
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ActivityMenu
{
	public class LessonItem : ActivityMenuItem
	{

		private bool _bgIsMask;
		protected IGraphic Icon2;
		/// <summary>
		/// Tint applied to the background as soon as it is created.
		/// </summary>
		private readonly Color _neurtralGray = new Color(127, 127, 127);


		public LessonItem(IFactory factory, IMediaSet mediaSet, string backgroundImage, string backgroundImage2 = null,
			string backgroundImage3 = null, ISprite parent = null)
			: base(factory.TextFactory)
		{

			Background = factory.GraphicFactory.Create(mediaSet, backgroundImage, parent, false);
			var bg = Background as IGraphic;
			if (bg != null)
			{
				WaitEvents.Add(bg.Download());
				bg.SetColor(_neurtralGray);
			}
				
			if (!string.IsNullOrEmpty(backgroundImage2))
			{
				Icon = factory.GraphicFactory.Create(mediaSet, backgroundImage2, Background, false);
				WaitEvents.Add(Icon.Download());
			}
			if (!string.IsNullOrEmpty(backgroundImage3))
			{
				Icon2 = factory.GraphicFactory.Create(mediaSet, backgroundImage3, Background, false);
				WaitEvents.Add(Icon2.Download());
			}

			// A background name containing "_mask" makes Initialize fit the icon inside the tile.
			_bgIsMask = backgroundImage.Contains("_mask");
		}
		public IGraphic Icon { get; set; }

		private bool _visible;

		public override bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
				Background.Visible = _visible;
				base.Visible = _visible;
			}
		}

		public override void Initialize(int width, int height)
		{
			Background.Width = width;
			Background.Height = height;

			// If the background is a mask, the icon is resized and placed just inside its top left corner
			if (_bgIsMask && Icon != null)
			{
				// The icon gets a fixed size and offset, whatever width and height were passed.
				Icon.Resize(140, 106);
				Icon.Location = new Point(6, 5);
				Icon.ZIndex = -1;
			}

			if (Icon2 != null)
			{
				// A corner image named "blue_lesson_corner" sits at the tile's origin; any other
				// sits at (0,118).
				Icon2.Location = Icon2.MediaName.Contains("blue_lesson_corner") ? Point.Origin : new Point(0, 118);
			}
			base.Initialize(width, height);
		}

		public override void Gray()
		{
			(Background  as IGraphic).Gray();
			(Icon as IGraphic)?.Gray();
		}

		public override void Dispose()
		{
			base.Dispose();
			if (Icon != null)
			{
				Icon.Dispose();
			}
			if (Icon2 != null)
			{
				Icon2.Dispose();
			}
		}

		/// <summary>
		/// The text is parented to Icon, so it moves with it; nothing is added when Icon is null. A
		/// non-null width replaces the text's width.
		/// </summary>
		public void AddTextAsChildOfIcon(Point startPoint, string displayText, Color color, int fontSize = 24, TextAlignment horizontalAlignment = TextAlignment.Center,
			VerticalContentAlignment verticalContentAlignment = VerticalContentAlignment.Top, double? width = null)
		// moves text with the icon
		{
			if (Icon != null)
			{
				var text = AddText(startPoint, displayText, color, fontSize, horizontalAlignment, verticalContentAlignment, default(FontFamily), Icon, false);
				if (width != null)
				{
					text.Width = (double)width;
				}
			}
		}
	}
}
