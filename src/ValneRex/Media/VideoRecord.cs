/*
 * Media record for a video, passing all its arguments, including optional width and height, to
 * MediaRecord.
 */
namespace ValneRex.Media
{
	public class VideoRecord : MediaRecord
	{
		public override MediaType MediaType { get { return MediaType.Video; } }

		public VideoRecord(int priority, string name, string md5, int fileSize, int? width = null, int? height = null) : base(priority, name, md5, fileSize, width, height) { }
	}
}
