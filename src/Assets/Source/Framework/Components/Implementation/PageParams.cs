/*
 * Property bag handed to the Page constructor, which copies the values it needs into its own
 * fields. It has settable properties only; IsClickable and DisplayPageNumber default to true, and
 * every other member starts at its type's default.
 */
using System.Collections.Generic;
using SelvoVel;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    /// <summary>
    /// Parameters for pages, these classes extract out parameters that might be references to other
    /// stuff into POCOs.
    /// </summary>
    public class PageParams
    {
        /// <summary>
        /// Both flags start true, so a caller that never sets them gets a clickable page that shows
        /// its number.
        /// </summary>
        private bool _isClickable = true;
        private bool _displayPageNumbers = true;
        public PageParams() { }
        public GameObjectBase GameObject { get; set; }
        public ILogger Logger { get; set; }
        public PageData PageData { get; set; }
        public IMediaSet MediaSet { get; set; }
        public IGraphicFactory GraphicFactory { get; set; }
        public ISelectableTextFactory SelectableTextFactory { get; set; }
        public IAudioFactory AudioFactory { get; set; }
        public IAudioManager AudioManager { get; set; }
        public IAudioSyncHighlighterFactory AudioSyncHighlighterFactory { get; set; }
        /// <summary>
        /// Page uses it once, to create its full-screen container under Parent.
        /// </summary>
        public IRectangleFactory RectangleFactory { get; set; }
        public ITextFactory TextFactory { get; set; }
        public BookType BookType { get; set; }
        public BookOperations BookOperations { get; set; }
        public bool IsClickable { get { return _isClickable; } set { _isClickable = value; } }
        /// <summary>
        /// Page reads this to decide whether to build the "n/total" page-number label.
        /// </summary>
        public bool DisplayPageNumber { get { return _displayPageNumbers; } set { _displayPageNumbers = value; } }
        public ISprite Parent { get; set; }
        /// <summary>
        /// The total in that label; for example, 12 turns page 3 into "3/12".
        /// </summary>
        public int NumPagesInBook { get; set; }

        /// <summary>
        /// Page passes these lists to every text box it creates, without copying them.
        /// </summary>
        public List<string> StretchWords { get; set; }
        public List<IndividualWordCase> IndividualWordCases { get; set; }
        public Point TitleLocation { get; set; }
        public Point AuthorLocation { get; set; }
        public Point IllustratorLocation { get; set; }

        public List<string> AuthorAudioFiles { get; set; }
        public List<string> IllustratorAudioFiles { get; set; }
        /// <summary>
        /// Page hands the glossary to each of its text boxes.
        /// </summary>
        public List<GlossaryEntryData> Glossary { get; set; }

        public int BookNumber { get; set; } 
    }
}
