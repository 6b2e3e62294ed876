/*
 * Creates Book components whose content comes either from a dynamic data path or from a ready
 * BookData object. The constructor stores twelve services plus the GameObjectBase. Each Create
 * call copies all of them, together with the per-book settings, into one BookParams and passes it
 * to the Book constructor. Both overloads are virtual, so a subclass can return another IBook.
 * Nothing is cached, so every call builds a new Book.
 */
using Assets.Source.Framework.Components.Implementation;
using SelvoVel;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using System;

namespace Assets.Source.Framework.Components.Factory
{
    public class BookFactory : IBookFactory
    {
        protected readonly IGlossaryComponentFactory GlossaryComponentFactory;
        protected readonly IDynamicDataProvider DynamicDataProvider;
        protected readonly IMediaSetFactory MediaSetFactory;
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly ISelectableTextFactory SelectableTextFactory;
        protected readonly IAudioFactory AudioFactory;
        protected readonly IAudioManager AudioManager;
        protected readonly IAudioSyncHighlighterFactory AudioSyncHighlighterFactory;
        protected readonly IRectangleFactory RectangleFactory;
        protected readonly ITextFactory TextFactory;
        /// <summary>
        /// Inside this class the name DateTime resolves to this IDateTime field, not to
        /// System.DateTime, even though System is imported.
        /// </summary>
        protected readonly IDateTime DateTime;
        protected readonly ILogger Logger;
        protected readonly GameObjectBase GameObject;

        /// <summary>
        /// The services are only stored here; they reach a book through the BookParams built in
        /// each Create call.
        /// </summary>
        public BookFactory(
            GameObjectBase gameObject,
            ILogger logger,
            IGlossaryComponentFactory glossaryComponentFactory,
            IDynamicDataProvider dynamicDataProvider,
            IMediaSetFactory mediaSetFactory,
            IGraphicFactory graphicFactory,
            ISelectableTextFactory selectableTextFactory,
            IAudioFactory audioFactory,
            IAudioManager audioManager,
            IAudioSyncHighlighterFactory audioSyncHighlighterFactory,
            IRectangleFactory rectangleFactory,
            ITextFactory textFactory,
            IDateTime dateTime)
        {
            GameObject = gameObject;
            Logger = logger;
            GlossaryComponentFactory = glossaryComponentFactory;
            DynamicDataProvider = dynamicDataProvider;
            MediaSetFactory = mediaSetFactory;
            GraphicFactory = graphicFactory;
            SelectableTextFactory = selectableTextFactory;
            AudioFactory = audioFactory;
            AudioManager = audioManager;
            AudioSyncHighlighterFactory = audioSyncHighlighterFactory;
            RectangleFactory = rectangleFactory;
            TextFactory = textFactory;
            DateTime = dateTime;
        }

        /// <summary>
        /// Path-based overload: it sets DynamicDataPath, defaulting to "Books/DecodableBooks", and
        /// leaves BookParams.BookData unset, while the other overload does the reverse. mediaSet
        /// defaults to null, scale to 1, bookType to null and firstPage to 0.
        /// </summary>
        public virtual IBook Create(
            int dataset,
            BookOperations bookOperations,
            PageVisibilityOptions pageVisibilityOptions,
            BookSegment bookSegment,
            bool displayPageNumbers = true,
            string dynamicDataPath = @"Books/DecodableBooks",
            IMediaSet mediaSet = null,
            float scale = 1,
            BookType? bookType = null,
            int firstPage = 0
            
            )
        {

            
            // The two overloads fill BookParams with the same fields except the data source, so a
            // field added to one must be added to the other to keep both kinds of book alike.
            var bookParams = new BookParams
                                 {
                                     Dataset = dataset,
                                     GameObject = GameObject,
                                     Logger = Logger,
                                     DynamicDataProvider = DynamicDataProvider,
                                     MediaSetFactory = MediaSetFactory,
                                     GraphicFactory = GraphicFactory,
                                     SelectableTextFactory = SelectableTextFactory,
                                     AudioFactory = AudioFactory,
                                     AudioManager = AudioManager,
                                     AudioSyncHighlighterFactory = AudioSyncHighlighterFactory,
                                     GlossaryComponentFactory = GlossaryComponentFactory,
                                     RectangleFactory = RectangleFactory,
                                     TextFactory = TextFactory,
                                     DateTime = DateTime,
                                     BookOperations = bookOperations,
                                     BookType = bookType,
                                     PageVisibilityOptions = pageVisibilityOptions,
                                     BookSegment = bookSegment,
                                     DisplayPageNumbers = displayPageNumbers,
                                     DynamicDataPath = dynamicDataPath,
                                     MediaSet = mediaSet,
                                     Scale = scale,
                                     FirstPage = firstPage
                                 };
            // A new Book is made on every call, with no reuse of earlier books.
            return new Book(bookParams);

        }

        /// <summary>
        /// BookData overload: displayPageNumbers has no default here because bookData and mediaSet,
        /// which follow it, are required, and C# allows optional parameters only after all required
        /// ones.
        /// </summary>
        public virtual IBook Create(
            int dataset,
            BookOperations bookOperations,
            PageVisibilityOptions pageVisibilityOptions,
            BookSegment bookSegment,
            bool displayPageNumbers,
            BookData bookData,
            IMediaSet mediaSet,
            float scale = 1,
            BookType? bookType = null,
            int firstPage = 0
            )
        {
            // Same settings as the path overload, except that BookData is set and DynamicDataPath
            // is left at the default value of BookParams.
            var bookParams = new BookParams
                                 {
                                     Dataset = dataset,
                                     GameObject = GameObject,
                                     Logger = Logger,
                                     DynamicDataProvider = DynamicDataProvider,
                                     MediaSetFactory = MediaSetFactory,
                                     GraphicFactory = GraphicFactory,
                                     SelectableTextFactory = SelectableTextFactory,
                                     AudioFactory = AudioFactory,
                                     AudioManager = AudioManager,
                                     AudioSyncHighlighterFactory = AudioSyncHighlighterFactory,
                                     GlossaryComponentFactory = GlossaryComponentFactory,
                                     RectangleFactory = RectangleFactory,
                                     TextFactory = TextFactory,
                                     DateTime = DateTime,
                                     BookOperations = bookOperations,
                                     BookType = bookType,
                                     PageVisibilityOptions = pageVisibilityOptions,
                                     BookSegment = bookSegment,
                                     DisplayPageNumbers = displayPageNumbers,
                                     BookData = bookData,
                                     MediaSet = mediaSet,
                                     Scale = scale,
                                     FirstPage = firstPage
                                 };
            // As in the path overload, every call returns a fresh Book.
            return new Book(bookParams);
        }
    }
}
