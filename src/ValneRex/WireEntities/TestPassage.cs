/*
 * Describes a passage in a test through its id, its text and a collection of attached media items,
 * all null until set.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
	public class TestPassage
	{
		private string passageId;
		public string PassageId
		{
			get { return this.passageId;}
			set { this.passageId = value; }
		}

		private string text;
		public string Text
		{
			get { return this.text; }
			set {this.text = value; }
		}

		private ICollection<TestMedia> mediaItems;
		public ICollection<TestMedia> MediaItems
		{
			get { return this.mediaItems; }
			set { this.mediaItems = value; }
		}
	}
}
