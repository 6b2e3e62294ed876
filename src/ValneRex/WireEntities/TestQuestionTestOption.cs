using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    /// <summary>
    /// One answer option of a test question.
    /// </summary>
    public class TestQuestionTestOption
    {
        private string testOptionId;
        public string TestOptionId
        {
            get { return this.testOptionId; }
            set { this.testOptionId = value; }
        }

        private string text;
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        /// <summary>
        /// True when this option is a correct answer.
        /// </summary>
        private bool target;
        public bool Target
        {
            get { return this.target; }
            set { this.target = value; }
        }

        private ICollection<TestMedia> mediaItems;
        public ICollection<TestMedia> MediaItems
        {
            get { return this.mediaItems; }
            set { this.mediaItems = value; }
        }
    }
}
