/*
 * Media record for an asset bundle; it passes null width and height to MediaRecord.
 */
namespace ValneRex.Media
{
	public class AssetBundleRecord : MediaRecord
	{
		public override MediaType MediaType { get { return MediaType.AssetBundle; } }

		public AssetBundleRecord(int priority, string name, string md5, int fileSize) : base(priority, name, md5, fileSize, null, null) { }
	}
}
