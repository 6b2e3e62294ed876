/*
 * Media record for audio that also carries its spoken language, which is null when unset; width
 * and height go to MediaRecord as null.
 */
using QuaviTix;

namespace ValneRex.Media
{
	public class AudioRecord : MediaRecord
	{
		public Language? OralLanguage { get; protected set; }

		public override MediaType MediaType { get { return MediaType.Audio; } }

		public AudioRecord(int priority, string name, string md5, int fileSize, Language? oralLanguage = null) : base(priority, name, md5, fileSize, null, null) { OralLanguage = oralLanguage; }
	}
}
