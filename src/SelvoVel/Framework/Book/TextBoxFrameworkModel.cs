namespace SelvoVel.Framework.Book
{
    using ValneRex.Framework.Book;
    using System.Collections.Generic;
    using System.Text;

    public class TextBoxFrameworkModel : ITextBoxFrameworkModel
    {
        public List<string> Sentences { get; private set; }

        public TextBoxFrameworkModel()
        {
            // Created once here; callers add sentences to this list.
            this.Sentences = new List<string>();
        }

        /// <summary>
        /// The sentences in order, each followed by one space.
        /// </summary>
        public string GetText()
        {
            var textOfBox = new StringBuilder();
            foreach (var sentence in this.Sentences)
            {
                textOfBox.Append(sentence).Append(' ');
            }
            return textOfBox.ToString();
        }
    }
}
