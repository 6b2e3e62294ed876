using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel.Framework.Book;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using ValneRex.Framework.Book;

namespace SelvoVel
{
    /// <summary>
    /// Reads a book's text by its name and level from the book data files the books themselves read
    /// ("BookDynamicData/&lt;name&gt;DS&lt;level&gt;.json"), as pages of text boxes of sentences.
    /// </summary>
    public class BookDynamicDataProvider : IBookDynamicDataProvider
    {
        private const string DynamicDataPathBase = "BookDynamicData";

        /// <summary>
        /// A sentence ends at ., ! or ? followed by white space.
        /// </summary>
        private static readonly Regex SentenceEnd = new Regex(@"(?<=[.!?])\s+");

        private readonly IDynamicDataProvider _dynamicDataProvider;

        public BookDynamicDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public string GetFilenameFromBookNameAndLevel(string bookName, int level)
        {
            return string.Format("{0}/{1}DS{2}.json", DynamicDataPathBase, bookName, level);
        }

        /// <summary>
        /// The title is the book's name; the lines of each text box are joined and split into
        /// sentences.
        /// </summary>
        public IBookFrameworkModel GetBookData(string bookName, int level)
        {
            var bookData = _dynamicDataProvider.LoadJsonFile<BookData>(GetFilenameFromBookNameAndLevel(bookName, level));
            var book = new BookFrameworkModel { Title = bookData.BookName };

            foreach (var pageData in bookData.Pages ?? Enumerable.Empty<PageData>())
            {
                var page = new PageFrameworkModel();
                foreach (var textBoxData in pageData.TextBoxes ?? Enumerable.Empty<TextBoxData>())
                {
                    var textBox = new TextBoxFrameworkModel();
                    var text = string.Join(" ", (textBoxData.Lines ?? Enumerable.Empty<LineData>()).Select(l => (l.Text ?? string.Empty).Trim()));
                    textBox.Sentences.AddRange(SentenceEnd.Split(text).Where(s => s.Length > 0));
                    page.Boxes.Add(textBox);
                }
                book.Pages.Add(page);
            }

            return book;
        }
    }
}
