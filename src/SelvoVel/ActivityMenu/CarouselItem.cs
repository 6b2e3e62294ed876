using QuaviTix;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ActivityMenu
{
	/// <summary>
	/// A tile with a background and an optional icon. Both images' downloads are queued in
	/// WaitEvents.
	/// </summary>
	public class CarouselItem : ActivityMenuItem
	{
		private readonly IGraphic _icon;

		/// <summary>
		/// Needs an icon; without one, _icon is null.
		/// </summary>
		public int LeftEdgeToIconWidth
		{
			get { return (int)_icon.X; }
		}

		public CarouselItem(IFactory factory, IMediaSet mediaSet, string backgroundImage, string iconImage, ISprite parent = null)
			: base(factory.TextFactory)
		{
			Background = factory.GraphicFactory.Create(mediaSet, backgroundImage, parent, false);
			Background.Location = new Point(0, 0);
			var bg = Background as IGraphic;
			if (bg != null) WaitEvents.Add(bg.Download());

			if (iconImage != null)
			{
				_icon = factory.GraphicFactory.Create(mediaSet, iconImage, Background, false);
				_icon.Location = new Point(0, 0);

				WaitEvents.Add(_icon.Download());
			}
		}

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				if (_icon != null) _icon.Visible = value;
			}
		}

		public override void Initialize(int width, int height)
		{
			// When we fork for current lesson tile, the width and height have changed, so here we set the background image
			// to be big enough we must first resize any graphics so that we can not have a stetched aspect ratio... if it is a rectanglesprite then we don't have to resize	
			Background.Resize(width, height, sizeKeepingAspectRatio: true, placeInCenter: true);
			// The icon is placed only after base.Initialize has run.
			base.Initialize(width, height);
			if (_icon != null)
			{
				SizeAndPlaceGraphicBetweenText(_icon, width, height);
			}
		}

		public override void Gray()
		{
			(Background as IGraphic).Gray();
			if (_icon != null)
			{
				_icon.Gray();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (_icon != null)
			{
				_icon.Dispose();
			}
		}
	}
}
