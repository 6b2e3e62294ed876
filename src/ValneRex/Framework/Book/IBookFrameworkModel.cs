/*
 * Models a book as a title, an author, an illustrator and a list of page models, each of which can
 * return its text.
 */
using System.Collections.Generic;

namespace ValneRex.Framework.Book
{
    public interface IBookFrameworkModel
    {
        List<IPageFrameworkModel> Pages { get; }

        string Title { get; set; }

        string Author { get; set; }

        string Illustrator { get; set; }

        string GetText();
    }
}
