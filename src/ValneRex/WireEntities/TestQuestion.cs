/*
 * Describes one test question through its id, layout, text, media, an optional linked passage and
 * its option links. A question can reach media items both directly and through its passage's
 * MediaItems.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
	public class TestQuestion
	{
		private string testQuestionId;
		public string TestQuestionId
		{
			get { return this.testQuestionId;}
			set { this.testQuestionId = value;}
		}

		private string layout;
		public string Layout
		{
			get { return this.layout; }
			set { this.layout = value; }
		}

		private string text;
		public string Text
		{
			get { return this.text;}
			set { this.text = value;}
		}

		private ICollection<TestMedia> mediaItems;
		public ICollection<TestMedia> MediaItems
		{
			get { return this.mediaItems;}
			set { this.mediaItems = value;}
		}

		/// <summary>
		/// Null when the question stands alone. The passage is held by reference, so several
		/// questions can share one passage object.
		/// </summary>
		private TestPassage testPassage;
		public TestPassage TestPassage
		{
			get { return this.testPassage;}
			set { this.testPassage = value;}
		}

		private ICollection<TestQuestionTestOption> testQuestionTestOptions;
		public ICollection<TestQuestionTestOption> TestQuestionTestOptions
		{
			get { return this.testQuestionTestOptions;}
			set { this.testQuestionTestOptions = value;}
		}
	}
}
