/*
 * Pairs a recording's string id with its name; neither is checked or required.
 */
namespace ValneRex.WireEntities
{
	public class RecordingMetaData
	{
		private string id;
		public string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		private string name;
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
	}
}
