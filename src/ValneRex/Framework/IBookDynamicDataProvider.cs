/*
 * Gets a book's data, or its file name, from a book name and a level.
 */
namespace ValneRex.Framework
{
    public interface IBookDynamicDataProvider
    {
        Book.IBookFrameworkModel GetBookData(string bookName, int level);

        string GetFilenameFromBookNameAndLevel(string bookName, int level);
    }
}
