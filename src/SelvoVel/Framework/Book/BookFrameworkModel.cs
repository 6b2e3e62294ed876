/*
 * Holds a book's pages in order, along with its title, author and illustrator, and builds the
 * whole book's text by joining each page's text in list order.
 */
namespace SelvoVel.Framework.Book
{
    using ValneRex.Framework.Book;
    using System.Collections.Generic;
    using System.Text;

    public class BookFrameworkModel : IBookFrameworkModel
    {
        public List<IPageFrameworkModel> Pages { get; private set; }

        public string Title { get; set; }
        public string Author { get; set; }
        public string Illustrator { get; set; }

        public BookFrameworkModel()
        {
            this.Pages = new List<IPageFrameworkModel>();
        }

        public string GetText()
        {
            var textOfBook = new StringBuilder();
            // Page texts are appended with no separator between them, and an empty page list
            // yields an empty string.
            foreach (var page in this.Pages)
            {
                textOfBook.Append(page.GetText());
            }
            return textOfBook.ToString();
        }
    }
}
