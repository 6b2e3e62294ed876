/*
 * Holds one pair of name and value strings. Both stay null until set, and neither is checked.
 */
namespace ValneRex.WireEntities
{
	public class ActivitySpecificData
	{
		private string name;
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		private string value;
		public string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}
	}
}
