/*
 * Settable parameter bag that a caller fills in before building a book. It carries the dataset,
 * logger, media, graphic, text, audio and glossary factories, audio services, clock, book
 * operations, type, visibility options, segment, data path, media set, scale, book data and first
 * page. Only DisplayPageNumbers has a default (true); every other property keeps its type's
 * default (null, zero, or no BookType) until set.
 */
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using SelvoVel;

namespace Assets.Source.Framework.Components.Implementation
{
  public class BookParams
  {
    public BookParams()
    {
    }

    public int Dataset { get; set; }
    public GameObjectBase GameObject { get; set; }
    public ILogger Logger { get; set; }
    public IDynamicDataProvider DynamicDataProvider { get; set; }
    public IMediaSetFactory MediaSetFactory { get; set; }
    public IGraphicFactory GraphicFactory { get; set; }
    public ISelectableTextFactory SelectableTextFactory { get; set; }
    public IAudioFactory AudioFactory { get; set; }
    public IAudioManager AudioManager { get; set; }
    public IAudioSyncHighlighterFactory AudioSyncHighlighterFactory { get; set; }
    public IGlossaryComponentFactory GlossaryComponentFactory { get; set; }
    public IRectangleFactory RectangleFactory { get; set; }
    public ITextFactory TextFactory { get; set; }
    public IDateTime DateTime { get; set; }
    public BookOperations BookOperations { get; set; }
    public BookType? BookType { get; set; }
    public PageVisibilityOptions PageVisibilityOptions { get; set; }
    public BookSegment BookSegment { get; set; }

    /// <summary>
    /// Initialised to true so page numbers show unless a caller turns them off.
    /// </summary>
    private bool _displayPageNumbers = true;
    public bool DisplayPageNumbers
    {
      get { return _displayPageNumbers; }
      set { _displayPageNumbers = value; }
    }

    public string DynamicDataPath { get; set; }
    public IMediaSet MediaSet { get; set; }
    public float Scale { get; set; }
    public BookData BookData { get; set; }
    public int FirstPage { get; set; }
  }
}
