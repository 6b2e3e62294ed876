/*
 * Two ways to build a book from a dataset, operations, page visibility and a segment. The first
 * loads its data from a path that defaults to "Books/DecodableBooks" and takes an optional media
 * set; the second takes BookData and a media set directly. Both default scale to 1, book type to
 * null and first page to 0.
 */
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Media;

namespace ValneRex.Factory
{
    public interface IBookFactory
    {
        IBook Create(
			int dataset, 
			BookOperations bookOperations, 
			PageVisibilityOptions pageVisibilityOptions, 
			BookSegment bookSegment,

			bool displayPageNumbers = true,
			string dynamicDataPath = "Books/DecodableBooks",
			IMediaSet mediaSet = null,
			float scale = 1.0f, 
			BookType? bookType = null, 
			int firstPage = 0
        );

        IBook Create(
			int dataset, 
			BookOperations bookOperations, 
			PageVisibilityOptions pageVisibilityOptions, 
			BookSegment bookSegment, 

			bool displayPageNumbers,
			BookData bookData,
			IMediaSet mediaSet,

			float scale = 1.0f, 
			BookType? bookType = null, 
			int firstPage = 0
        );
    }
}
