/*
 * Tile whose icon is a book cover with no corner image; after base initialization, the cover is
 * sized and placed between the tile's texts.
 */
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ActivityMenu
{
	public class BookLessonItem : LessonItem
	{
		public BookLessonItem(IFactory factory, IMediaSet mediaSet, string backgroundImage, string bookCoverImage, ISprite parent = null)
			: base(factory, mediaSet, backgroundImage, bookCoverImage, null, parent)
		{
		}

		public override void Initialize(int width, int height)
		{
			base.Initialize(width, height);
			SizeAndPlaceGraphicBetweenText(Icon, width, height);
		}
	}
}
