namespace SelvoVel.Framework.Book
{
    using ValneRex.Framework.Book;
    using System.Collections.Generic;
    using System.Text;

    public class PageFrameworkModel : IPageFrameworkModel
    {
        public List<ITextBoxFrameworkModel> Boxes { get; private set; }

        public PageFrameworkModel()
        {
            // Created once here; callers add text boxes to this list.
            this.Boxes = new List<ITextBoxFrameworkModel>();
        }

        public string GetText()
        {
            var textOfPage = new StringBuilder();
            foreach (var box in this.Boxes)
            {
                // Each box's text ends in a space, so boxes and pages join without running words
                // together.
                textOfPage.Append(box.GetText());
            }
            return textOfPage.ToString();
        }
    }
}
