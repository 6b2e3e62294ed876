/*
 * Media record for a graphic, passing priority, name, md5, size and optional dimensions unchanged
 * to MediaRecord.
 */
namespace ValneRex.Media
{
	public class GraphicRecord : MediaRecord
	{
		public override MediaType MediaType { get { return MediaType.Graphic; } }

		public GraphicRecord(int priority, string name, string md5, int fileSize, int? width = null, int? height = null) : base(priority, name, md5, fileSize, width, height) {}
	}
}
