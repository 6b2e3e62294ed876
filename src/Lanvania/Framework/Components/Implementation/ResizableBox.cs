/*
 * Draws a box that can take any size from named graphics in a media set: four corners, four edges
 * and a middle fill, each in a normal, a highlighted and a dimmed (gray) form, plus an invisible
 * base rectangle that receives presses. The constructor either takes a ready media set or starts
 * an asynchronous lookup. Each later Update call moves a lock-guarded sequence forward: wait for
 * the media set, create the graphics, start and wait for their downloads, lay them out, then raise
 * Downloaded once. Layout may enlarge Width and Height so that edge spans hold whole tiles. The
 * public visibility methods then switch between the normal, highlighted and gray sets, and the
 * base rectangle's press events drive highlighting and are forwarded as this component's own
 * events.
 */
namespace Lanvania.Framework.Components.Implementation
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QuaviTix;
    using QuaviTix.Extensions;
    using QuaviTix.Tasks;
    using ValneRex.Components;
    using ValneRex.Event;
    using ValneRex.Factory;
    using ValneRex.Manager;
    using ValneRex.Media;
    using ValneRex.Primitives;
    using ValneRex.Sprites;
    using Lanvania.Services.RequestsAndResponses;

    #endregion

    public class ResizableBox : ComponentBase, IResizableBox
    {
        #region Default GraphicMediaSetName and GraphicMediaSetDataset

        /// <summary>
        /// Default media names for the normal, highlighted ("Hi") and dimmed pieces. The shorter
        /// constructor puts these into a ResizableBoxData, and CreateMedia looks up each graphic by
        /// these names.
        /// </summary>
        private const string TopLeftCornerDefault = "TopLeftCorner";
        private const string TopRightCornerDefault = "TopRightCorner";
        private const string BottomLeftCornerDefault = "BottomLeftCorner";
        private const string BottomRightCornerDefault = "BottomRightCorner";

        private const string TopLeftCornerHiDefault = "TopLeftCornerHiYellow";
        private const string TopRightCornerHiDefault = "TopRightCornerHiYellow";
        private const string BottomLeftCornerHiDefault = "BottomLeftCornerHiYellow";
        private const string BottomRightCornerHiDefault = "BottomRightCornerHiYellow";

        private const string TopLeftCornerDimDefault = "TopLeftCornerDim";
        private const string TopRightCornerDimDefault = "TopRightCornerDim";
        private const string BottomLeftCornerDimDefault = "BottomLeftCornerDim";
        private const string BottomRightCornerDimDefault = "BottomRightCornerDim";

        private const string TopDefault = "Top";
        private const string RightDefault = "Right";
        private const string LeftDefault = "Left";
        private const string BottomDefault = "Bottom";

        private const string TopHiDefault = "TopHiYellow";
        private const string LeftHiDefault = "LeftHiYellow";
        private const string RightHiDefault = "RightHiYellow";
        private const string BottomHiDefault = "BottomHiYellow";

        private const string TopDimDefault = "TopDim";
        private const string LeftDimDefault = "LeftDim";
        private const string RightDimDefault = "RightDim";
        private const string BottomDimDefault = "BottomDim";

        private const string FillDefault = "Middle";
        private const string FillDimDefault = "MiddleDim";
        #endregion

        private readonly IMediaSetFactory _mediaSetFactory;
        private readonly IGraphicFactory _graphicFactory;
        private IMediaSet _mediaSet;

        /// <summary>
        /// Set once Downloaded has been raised, so later Update calls do not raise it again.
        /// </summary>
        private bool _downloadSignaled;

        /// <summary>
        /// Held by Update while it moves the download and layout sequence forward.
        /// </summary>
        private readonly object _lockObject = new object();
        private bool _disposing;
        private bool _downloadingMediaSets;
        private bool _downloadingComponentMedia;
        private bool _createMedia;

        /// <summary>
        /// Completion handles for the media set lookups. Update checks them while
        /// _downloadingMediaSets is true and waits until every one has finished.
        /// </summary>
        private ValneRex.Event.WaitEvent[] _mediaSetWaitEvents;

        /// <summary>
        /// Corner anchor points. LayoutGraphics sets each one to the location of its corner
        /// graphic's top-left, not to the box's outer corner.
        /// </summary>
        private Point _upperLeft;
        private Point _upperRight;
        private Point _lowerRight;
        private Point _lowerLeft;

        private readonly ResizableBoxData _data;
        private readonly IRectangleSprite _container;
        /// <summary>
        /// Starts true so the first Update calls run through the download sequence. Update returns
        /// at once while it is false, so clearing it in Layout stops all further work until
        /// something sets it again.
        /// </summary>
        private bool _isLayoutNeeded = true;
        private ISprite _child;
        private IGraphic _topLeftCorner,
            _topRightCorner,
            _bottomRightCorner,
            _bottomLeftCorner,
            _fill,
            _top,
            _right,
            _bottom,
            _left;

        private IGraphic _topLeftCornerHi,
                        _topRightCornerHi,
                        _bottomLeftCornerHi,
                        _bottomRightCornerHi,
                        _topHi,
                        _rightHi,
                        _leftHi,
                        _bottomHi;

        private IGraphic _topLeftCornerDim,
                        _topRightCornerDim,
                        _bottomLeftCornerDim,
                        _bottomRightCornerDim,
                        _topDim,
                        _rightDim,
                        _leftDim,
                        _bottomDim,
                        _fillDim;

        private List<IGraphic> _topOfBoxGraphics,
                               _rightOfBoxGraphics,
                               _bottomOfBoxGraphics,
                               _leftOfBoxGraphics,
                               _cornersOfBoxGraphics;

        private List<IGraphic> _topHighlightGraphics,
                               _rightHighlightGraphics,
                               _leftHighlightGraphics,
                               _bottomHighlightGraphics,
                               _cornerHighlightGraphics;

        private List<IGraphic> _topDimGraphics,
                               _rightDimGraphics,
                               _leftDimGraphics,
                               _bottomDimGraphics,
                               _cornerDimGraphics;

        /// <summary>
        /// Hit-test area in the same coordinates as _upperLeft, rebuilt by each LayoutGraphics call
        /// from the possibly enlarged Width and Height.
        /// </summary>
        private Rect _baseRect;

        /// <summary>
        /// Main constructor. It creates the container rectangle under data.Parent and places and
        /// sizes it, then records the start size and location. With no media set in data it starts
        /// the lookup at once. Otherwise it only sets _createMedia, so the graphics are built on
        /// the first Update call.
        /// </summary>
        public ResizableBox(GameObjectBase gameObject, IMediaSetFactory mediaSetFactory, IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ResizableBoxData data)
            : base(gameObject)
        {
            if (gameObject == null)
            {
                throw new ArgumentNullException("gameObject");
            }
            if (mediaSetFactory == null)
            {
                throw new ArgumentNullException("mediaSetFactory");
            }
            if (graphicFactory == null)
            {
                throw new ArgumentNullException("graphicFactory");
            }
            if (rectangleFactory == null)
            {
                throw new ArgumentNullException("rectangleFactory");
            }
            
            _mediaSet = data.MediaSet;
            _mediaSetFactory = mediaSetFactory;
            _graphicFactory = graphicFactory;
            _data = data;
            _container = rectangleFactory.Create(data.Parent);
            _container.Location = data.Location;
            _container.Width = data.Width;
            _container.Height = data.Height;
            _upperLeft = data.Location;
            // Width and Height start from data, but EditWidthAndHeight may enlarge them during
            // layout; the container keeps the size set above.
            Width = data.Width;
            Height = data.Height;

            // A null media set chooses the download path. Update then waits on _mediaSetWaitEvents
            // before CreateMedia can use _mediaSet.
            if (_mediaSet == null)
            {
                DownloadMediaSets();
            }
            else
            {
                _createMedia = true;
            }
        }

        #region Constructor

        /// <summary>
        /// Convenience constructor that fills ResizableBoxData with the default media names and a
        /// null media set, so this path always downloads the "Component_ResizableBox" media set.
        /// </summary>
        public ResizableBox(GameObjectBase gameObject, IMediaSetFactory mediaSetFactory, IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, double width, double height, Point location, ISprite parent = null) :
            this(gameObject, mediaSetFactory, graphicFactory, rectangleFactory, new ResizableBoxData(
                (IMediaSet)null,
                TopLeftCornerDefault,
                TopDefault,
                TopRightCornerDefault,
                RightDefault,
                BottomRightCornerDefault,
                BottomDefault,
                BottomLeftCornerDefault,
                LeftDefault,
                FillDefault,
                TopLeftCornerHiDefault,
                TopHiDefault,
                TopRightCornerHiDefault,
                RightHiDefault,
                BottomRightCornerHiDefault,
                BottomHiDefault,
                BottomLeftCornerHiDefault,
                LeftHiDefault,
                TopLeftCornerDimDefault,
                TopDimDefault,
                TopRightCornerDimDefault,
                RightDimDefault,
                BottomRightCornerDimDefault,
                BottomDimDefault,
                BottomLeftCornerDimDefault,
                LeftDimDefault,
                FillDimDefault,
                location,
                width,
                height, parent))
        {

        }
        #endregion Constructor

        #region Events

        /// <summary>
        /// Raised after the base rectangle reports a press beginning and the box has switched to
        /// its highlighted look.
        /// </summary>
        public event EventHandler<PressEventArgs> PressBegan
        {
            add { _pressBegan += value; }
            remove { _pressBegan -= value; }
        }

        /// <summary>
        /// Raised after the base rectangle reports a press ending and the normal edges and corners
        /// are shown again.
        /// </summary>
        public event EventHandler<PressEventArgs> PressEnded
        {
            add { _pressEnded += value; }
            remove { _pressEnded -= value; }
        }

        private EventHandler<PressEventArgs> _pressBegan;
        private EventHandler<PressEventArgs> _pressEnded;

        /// <summary>
        /// Pressed and BoxPressed add to and remove from the same _pressed delegate. A handler
        /// subscribed through both runs twice for each press.
        /// </summary>
        public event EventHandler<PressEventArgs> Pressed
        {
            add { _pressed += value; }
            remove { _pressed -= value; }
        }

        protected EventHandler<PressEventArgs> _pressed;


        private EventHandler<EventArgs> _downloaded;
        /// <summary>
        /// Raised once from Update, after every graphic reports downloaded and layout has run, and
        /// only if a handler is attached at that point.
        /// </summary>
        public event EventHandler<EventArgs> Downloaded
        {
            add { _downloaded += value; }
            remove { _downloaded -= value; }
        }

        public event EventHandler<PressEventArgs> BoxPressed
        {
            add { _pressed += value; }
            remove { _pressed -= value; }
        }
        #endregion Events

        #region Public properties

        /// <summary>
        /// Gets the Width
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Gets the Height.
        /// </summary>
        public double Height { get; private set; }

        /// <summary>
        /// Gets or sets the child component.
        /// </summary>
        public ISprite Child
        {
            get
            {
                return _child;
            }
            // Refuses this component's own parent as the child. Otherwise it puts the child one Z
            // level above the container and moves it under the container.
            set
            {
                if (_data.Parent != null && _data.Parent == value)
                {
                    throw new ArgumentException("Setting child sprite to this component's parent sprite is invalid.");
                }

                _child = value;
                _child.ZIndex = _container.ZIndex + 1;
                _child.ChangeParentTo(_container, false);
            }
        }

        /// <summary>
        /// Invisible rectangle that covers the whole box. It is built from the fill media, resized
        /// to Width by Height and has opacity 0. It supplies the press events and the box's
        /// Location.
        /// </summary>
        public IGraphic BaseRectGraphic { get; private set; }

        #endregion Public properties

        #region MediaSet

        /// <summary>
        /// Every pending media set lookup is kept here. LoadMediaSets hands a snapshot array of
        /// this list to Update.
        /// </summary>
        private readonly List<TaskWaitEvent<IMediaSet>> _mediaSetTaskWaitEvents = new List<TaskWaitEvent<IMediaSet>>();

        private void DownloadMediaSets()
        {
            _downloadingMediaSets = true;
            _mediaSetWaitEvents = LoadMediaSets();
        }

        /// <summary>
        /// Asks the factory for the named media set, with dataset defaulting to 1. The continuation
        /// merges the result into _mediaSet before passing it on. The wait event wraps the
        /// continuation rather than the lookup, so it finishes only once the merge is done. If the
        /// lookup fails, reading t.Result throws inside the continuation.
        /// </summary>
        private TaskWaitEvent<IMediaSet> LoadMediaByMediaSetName(string mediaSetName, int dataset = 1)
        {
            var mediaSetTask = _mediaSetFactory.LookupMedia(mediaSetName, dataset, false);
            // ExecuteSynchronously runs the merge on the thread that completes the lookup, right
            // after it completes.
            var mergeTask = mediaSetTask.ContinueWith(t => { UpdateMediaSet(t.Result); return t.Result; }, TaskContinuationOptions.ExecuteSynchronously);
            return new TaskWaitEvent<IMediaSet>(mergeTask);
        }

        private TaskWaitEvent<IMediaSet>[] LoadMediaSets()
        {
            _mediaSetTaskWaitEvents.Add(LoadMediaByMediaSetName("Component_ResizableBox"));
            return _mediaSetTaskWaitEvents.ToArray();
        }

        /// <summary>
        /// The first result becomes _mediaSet. Any later result has its records added into that
        /// same set instead of replacing it.
        /// </summary>
        private void UpdateMediaSet(IMediaSet mediaSet)
        {
            if (_mediaSet == null)
            {
                _mediaSet = mediaSet;
            }
            else
            {
                _mediaSet.AddMediaRecords(mediaSet.GetMediaRecords());
            }
        }
        #endregion MediaSet

        #region GraphicAssets
        /// <summary>
        /// One wait event per graphic download. IsDownloaded reads this list, and it is empty until
        /// DownloadGraphics first runs.
        /// </summary>
        private readonly List<DownloadWaitEvent> _downloadWaitEvents = new List<DownloadWaitEvent>();
        /// <summary>
        /// Starts the item's download and records a wait event for it. It also sets _isLayoutNeeded
        /// so that Update lays the box out again once the downloads finish.
        /// </summary>
        private void DownloadSprite(IDownloadable itemToDownload)
        {
            itemToDownload.Download();
            _downloadWaitEvents.Add(new DownloadWaitEvent(itemToDownload));
            _isLayoutNeeded = true;
        }
        #endregion GraphicAssets

        #region UI

        /// <summary>
        /// Moves the box through its stages one Update call at a time: media set lookup, graphic
        /// creation, graphic downloads, layout, and the Downloaded event. Each stage returns early
        /// while its wait events are unfinished, so a later call picks up from the same stage.
        /// Nothing happens while disposing or once layout is done.
        /// </summary>
        protected override void Update()
        {
            if (_disposing || !_isLayoutNeeded)
            {
                return;
            }

            lock (_lockObject)
            {
                // A null _mediaSetWaitEvents counts as finished, so the sequence goes straight on
                // to creating media.
                if (_downloadingMediaSets)
                {
                    if (_mediaSetWaitEvents != null)
                    {
                        if (_mediaSetWaitEvents.Any(mediaWaitEvent => !mediaWaitEvent.IsFinished))
                        {
                            return;
                        }
                    }

                    _downloadingMediaSets = false;
                    _createMedia = true;
                }

                // CreateMedia runs only once per set of the flag. Clearing it and setting
                // _downloadingComponentMedia hands control to the download stage on this call and
                // the ones after it.
                if (_createMedia)
                {
                    CreateMedia();

                    _createMedia = false;
                    _downloadingComponentMedia = true;
                    _isLayoutNeeded = true;
                }

                // Stays in this stage until every recorded download reports complete.
                // _downloadingComponentMedia is cleared only then.
                if (_downloadingComponentMedia)
                {
                    DownloadGraphics();

                    if (_downloadWaitEvents != null)
                    {
                        if (_downloadWaitEvents.Any(downloadWaitEvent => !downloadWaitEvent.IsDownloaded))
                        {
                            return;
                        }
                    }

                    _downloadingComponentMedia = false;
                }

                // Also covers the case where no download has been recorded yet, since IsDownloaded
                // is false for an empty list.
                if (!IsDownloaded)
                {
                    return;
                }

                if (_isLayoutNeeded)
                {
                    Layout();
                }

                // Raises Downloaded at most once. If no handler is attached yet, _downloadSignaled
                // stays false.
                if (!_downloadSignaled)
                {
                    if (_downloaded != null)
                    {
                        if (IsDownloaded)
                        {
                            _downloadSignaled = true;
                            _downloaded.RaiseEvent(this, new EventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lays the graphics out only after all downloads have finished, so sizes read from the
        /// graphics are final. Clearing _isLayoutNeeded afterwards makes later Update calls return
        /// early.
        /// </summary>
        private void Layout()
        {
            if (!IsDownloaded)
            {
                return;
            }
                LayoutGraphics();

                _isLayoutNeeded = false;
        }

        /// <summary>
        /// Rounds the size first, then places the base rectangle and the four corners, and only
        /// then builds the edges and fill. CreateBox reads the corner locations and the base
        /// rectangle size, so this order matters. Example: upper left (0,0), Width 108, Height 60,
        /// every corner 10 by 10: upper right becomes (98,0), lower right (98,50) and lower left
        /// (0,50).
        /// </summary>
        private void LayoutGraphics()
        {
            EditWidthAndHeight();

            _baseRect = new Rect(_upperLeft.X, _upperLeft.Y, Width, Height);
            BaseRectGraphic.Resize(Width, Height);
            BaseRectGraphic.Opacity = 0;
            BaseRectGraphic.Location = _upperLeft;
            // Subscribes the press handlers. Dispose removes these same three handlers before
            // disposing the rectangle.
            BaseRectGraphic.PressBegan += BaseRectPressBegan;
            BaseRectGraphic.PressEnded += BaseRectPressEnded;
            BaseRectGraphic.Pressed += BaseRectPressed;
            _upperRight = new Point(_upperLeft.X + Width, _upperLeft.Y);
            _lowerRight = new Point(_upperRight.X, _upperRight.Y + Height);
            _lowerLeft = new Point(_upperLeft.X, _lowerRight.Y);

            // Moves the right and bottom anchors inward by the corner sizes, so each anchor is the
            // top-left position of its corner graphic.
            _upperRight = new Point(_upperRight.X - _topRightCorner.Width, _upperRight.Y);
            _lowerRight = new Point(_lowerRight.X - _bottomRightCorner.Width, _lowerRight.Y - _bottomRightCorner.Height);
            _lowerLeft = new Point(_lowerLeft.X, _lowerLeft.Y - _bottomLeftCorner.Height);

            _topLeftCorner.Location = _upperLeft;
            _topRightCorner.Location = _upperRight;
            _bottomRightCorner.Location = _lowerRight;
            _bottomLeftCorner.Location = _lowerLeft;

            _topLeftCornerHi.Location = _upperLeft;
            _topRightCornerHi.Location = _upperRight;
            _bottomRightCornerHi.Location = _lowerRight;
            _bottomLeftCornerHi.Location = _lowerLeft;

            _topLeftCornerDim.Location = _upperLeft;
            _topRightCornerDim.Location = _upperRight;
            _bottomRightCornerDim.Location = _lowerRight;
            _bottomLeftCornerDim.Location = _lowerLeft;

            CreateBox();
            // After layout only the normal set is visible. The highlighted and gray sets are
            // hidden until Highlight or Gray is called.
            SetInvisible(GetAllHighlightGraphics());
            SetInvisible(GetAllGrayGraphics());
        }

        /// <summary>
        /// Creates every graphic from _mediaSet under the container, using the media names in
        /// _data. The base rectangle always uses the default fill name rather than a name from
        /// _data. _cornerDimGraphics is assigned last, and Dispose relies on that to tell whether
        /// creation has run.
        /// </summary>
        private void CreateMedia()
        {
            _topLeftCorner = _graphicFactory.Create(_mediaSet, _data.TopLeftCornerLine, _container);
            _topRightCorner = _graphicFactory.Create(_mediaSet, _data.TopRightCornerLine, _container);
            _bottomRightCorner = _graphicFactory.Create(_mediaSet, _data.BottomRightCornerLine, _container);
            _bottomLeftCorner = _graphicFactory.Create(_mediaSet, _data.BottomLeftCornerLine, _container);

            _top = _graphicFactory.Create(_mediaSet, _data.TopLine, _container);
            _right = _graphicFactory.Create(_mediaSet, _data.RightLine, _container);
            _bottom = _graphicFactory.Create(_mediaSet, _data.BottomLine, _container);
            _left = _graphicFactory.Create(_mediaSet, _data.LeftLine, _container);
            _fill = _graphicFactory.Create(_mediaSet, _data.MiddleFill, _container);

            _topLeftCornerHi = _graphicFactory.Create(_mediaSet, _data.TopLeftCornerHi, _container);
            _topRightCornerHi = _graphicFactory.Create(_mediaSet, _data.TopRightCornerHi, _container);
            _bottomLeftCornerHi = _graphicFactory.Create(_mediaSet, _data.BottomLeftCornerHi, _container);
            _bottomRightCornerHi = _graphicFactory.Create(_mediaSet, _data.BottomRightCornerHi, _container);

            _topHi = _graphicFactory.Create(_mediaSet, _data.TopHi, _container);
            _rightHi = _graphicFactory.Create(_mediaSet, _data.RightHi, _container);
            _leftHi = _graphicFactory.Create(_mediaSet, _data.LeftHi, _container);
            _bottomHi = _graphicFactory.Create(_mediaSet, _data.BottomHi, _container);

            _topLeftCornerDim = _graphicFactory.Create(_mediaSet, _data.TopLeftCornerGray, _container);
            _topRightCornerDim = _graphicFactory.Create(_mediaSet, _data.TopRightCornerGray, _container);
            _bottomLeftCornerDim = _graphicFactory.Create(_mediaSet, _data.BottomLeftCornerGray, _container);
            _bottomRightCornerDim = _graphicFactory.Create(_mediaSet, _data.BottomRightCornerGray, _container);

            _topDim = _graphicFactory.Create(_mediaSet, _data.TopGray, _container);
            _rightDim = _graphicFactory.Create(_mediaSet, _data.RightGray, _container);
            _leftDim = _graphicFactory.Create(_mediaSet, _data.LeftGray, _container);
            _bottomDim = _graphicFactory.Create(_mediaSet, _data.BottomGray, _container);
            _fillDim = _graphicFactory.Create(_mediaSet, _data.MiddleFillGray, _container);
            BaseRectGraphic = _graphicFactory.Create(_mediaSet, FillDefault, _container);

            // These corner lists feed GetAllNormalGraphics, GetAllHighlightGraphics and
            // GetAllGrayGraphics. Those lists are null until this point.
            _cornersOfBoxGraphics = new List<IGraphic> { _topLeftCorner, _topRightCorner, _bottomRightCorner, _bottomLeftCorner };
            _cornerHighlightGraphics = new List<IGraphic> { _topLeftCornerHi, _topRightCornerHi, _bottomRightCornerHi, _bottomLeftCornerHi };
            _cornerDimGraphics = new List<IGraphic> { _topLeftCornerDim, _topRightCornerDim, _bottomRightCornerDim, _bottomLeftCornerDim };
        }

        /// <summary>
        /// Enlarges Width and Height so that the span between the corners is a whole multiple of
        /// the edge tile size. Example: corners 10 wide and top tile 8 wide, Width 103: edge length
        /// 103-10-10=83, remainder 3, length becomes 83+8-3=88, Width becomes 10+10+88=108. A Width
        /// of 100 gives length 80 with remainder 0 and stays as it is. Height is rounded the same
        /// way, using the left tile height and the top-left and bottom-left corners.
        /// </summary>
        private void EditWidthAndHeight()
        {
            var edgeStart = _upperLeft.X + _topLeftCorner.Width;
            var edgeEnd = (_upperLeft.X + Width) - _topRightCorner.Width;
            var edgeLength = edgeEnd - edgeStart;
            var remainder = edgeLength % _top.Width;

            // Only rounds up, never down, so the box is never made smaller than requested.
            if (remainder != 0)
            {
                edgeLength = edgeLength + _top.Width - remainder;
                Width = _topLeftCorner.Width + _topRightCorner.Width + edgeLength;
            }

            edgeStart = _upperLeft.Y + _topLeftCorner.Height;
            edgeEnd = (_upperLeft.Y + Height) - _bottomLeftCorner.Height;
            edgeLength = edgeEnd - edgeStart;
            remainder = edgeLength % _left.Height;

            if (remainder != 0)
            {
                edgeLength = edgeLength + _left.Height - remainder;
                Height = _topLeftCorner.Height + _bottomLeftCorner.Height + edgeLength;
            }
        }

        /// <summary>
        /// Places each edge between its two corners and stretches it across the gap. Top and bottom
        /// edges span Width minus both corner widths. Left and right edges span Height minus both
        /// corner heights, and sit in the same column as the corners above them.
        /// </summary>
        private void CreateBox()
        {
            // Takes its Y from the top-left corner's location, which LayoutGraphics has just set.
            // Calling this before the corners are placed would use their old locations.
            AddEdge(_top, _topHi, _topDim,
                new Point(_upperLeft.X + _topLeftCorner.Width, _topLeftCorner.Y),
                Width - _topLeftCorner.Width - _topRightCorner.Width,
                _top.Height);

            AddEdge(_bottom, _bottomHi, _bottomDim,
                    new Point(_lowerLeft.X + _bottomLeftCorner.Width, _bottomLeftCorner.Y),
                    Width - _bottomLeftCorner.Width - _bottomRightCorner.Width,
                    _bottom.Height);

            // _upperRight.X has already been moved left by the corner width, so the right edge
            // lines up under the top-right corner.
            AddEdge(_right, _rightHi, _rightDim,
                    new Point(_upperRight.X, _topRightCorner.Y + _topRightCorner.Height),
                    _right.Width,
                    Height - _topRightCorner.Height - _bottomRightCorner.Height);
            AddEdge(_left, _leftHi, _leftDim,
                    new Point(_upperLeft.X, _topLeftCorner.Y + _topLeftCorner.Height),
                    _left.Width,
                    Height - _topLeftCorner.Height - _bottomLeftCorner.Height);

            AddFill();
        }

        /// <summary>
        /// Gives the normal, highlighted and dimmed form of one edge the same location and size, so
        /// switching between them does not move the edge.
        /// </summary>
        private void AddEdge(ISprite edge, ISprite edgeHi, IGraphic edgeDim, Point location, double width, double height)
        {
            edge.Location = location;
            edgeHi.Location = edge.Location;
            edgeDim.Location = edge.Location;
            edge.Resize(width, height);
            edgeHi.Resize(width, height);
            edgeDim.Resize(width, height);
        }

        /// <summary>
        /// The fill starts inside the top-left corner. Its size is the base rectangle size minus
        /// the edge thicknesses, so it depends on BaseRectGraphic having been resized first.
        /// Example: base 108 by 60 with edges 10 thick gives a fill of 88 by 40. The highlighted
        /// set has no fill of its own, so only the normal and dimmed fills are placed.
        /// </summary>
        private void AddFill()
        {
            var fillLocation = new Point(_upperLeft.X + _topLeftCorner.Width, _upperLeft.Y + _topLeftCorner.Height);
            var fillWidth = BaseRectGraphic.Width - _left.Width - _right.Width;
            var fillHeight = BaseRectGraphic.Height - _top.Height - _bottom.Height;
            _fill.Location = fillLocation;
            _fillDim.Location = fillLocation;
            _fill.Resize(fillWidth, fillHeight);
            _fillDim.Resize(fillWidth, fillHeight);
        }

        /// <summary>
        /// Returns true only when all 26 given names match the media names of the graphics created
        /// here, in the order normal, highlighted, then gray. It reads fields that CreateMedia
        /// fills, so that must have run first.
        /// </summary>
        public bool CompareMediaNames(string topLeftCornerLine,
                                      string topLine,
                                      string topRightCornerLine,
                                      string rightLine,
                                      string bottomRightCornerLine,
                                      string bottomLine,
                                      string bottomLeftCornerLine,
                                      string leftLine,
                                      string middleFill,
                                      string topLeftCornerHi,
                                      string topHi,
                                      string topRightCornerHi,
                                      string rightHi,
                                      string bottomRightCornerHi,
                                      string bottomHi,
                                      string bottomLeftCornerHi,
                                      string leftHi,
                                      string topLeftCornerGray,
                                      string topGray,
                                      string topRightCornerGray,
                                      string rightGray,
                                      string bottomRightCornerGray,
                                      string bottomGray,
                                      string bottomLeftCornerGray,
                                      string leftGray,
                                      string middleFillGray)
        {
            return topLeftCornerLine == _topLeftCorner.MediaName
                   && topLine == _top.MediaName
                   && topRightCornerLine == _topRightCorner.MediaName
                   && rightLine == _right.MediaName
                   && bottomRightCornerLine == _bottomRightCorner.MediaName
                   && bottomLine == _bottom.MediaName
                   && bottomLeftCornerLine == _bottomLeftCorner.MediaName
                   && leftLine == _left.MediaName
                   && middleFill == _fill.MediaName


                   && topLeftCornerHi == _topLeftCornerHi.MediaName
                   && topHi == _topHi.MediaName
                   && topRightCornerHi == _topRightCornerHi.MediaName
                   && rightHi == _rightHi.MediaName
                   && bottomRightCornerHi == _bottomRightCornerHi.MediaName
                   && bottomHi == _bottomHi.MediaName
                   && bottomLeftCornerHi == _bottomLeftCornerHi.MediaName
                   && leftHi == _leftHi.MediaName

                   && topLeftCornerGray == _topLeftCornerDim.MediaName
                   && topGray == _topDim.MediaName
                   && topRightCornerGray == _topRightCornerDim.MediaName
                   && rightGray == _rightDim.MediaName
                   && bottomRightCornerGray == _bottomRightCornerDim.MediaName
                   && bottomGray == _bottomDim.MediaName
                   && bottomLeftCornerGray == _bottomLeftCornerDim.MediaName
                   && leftGray == _leftDim.MediaName
                   && middleFillGray == _fillDim.MediaName;
        }
        #endregion GraphicAssets

        #region BoxVisuals

        /// <summary>
        /// Returns the four edges, the four corners and, unless includingFill is false, the fill.
        /// Highlight and Unhighlight pass false so the normal fill stays shown behind the
        /// highlighted edges.
        /// </summary>
        private IEnumerable<IGraphic> GetAllNormalGraphics(bool includingFill = true)
        {
            List<IGraphic> list = new List<IGraphic> {_top, _right, _bottom, _left};
            list.AddRange(_cornersOfBoxGraphics);
            if (includingFill)
            {
                list.Add(_fill);
            }
            return list;
        }

        /// <summary>
        /// Holds eight graphics: four edges and four corners. There is no highlighted fill.
        /// </summary>
        private IEnumerable<IGraphic> GetAllHighlightGraphics()
        {
            List<IGraphic> list = new List<IGraphic> { _topHi, _rightHi, _bottomHi, _leftHi };
            list.AddRange(_cornerHighlightGraphics);
            return list;
        }

        /// <summary>
        /// Holds nine graphics: four edges, four corners and the dimmed fill.
        /// </summary>
        private IEnumerable<IGraphic> GetAllGrayGraphics()
        {
            List<IGraphic> list = new List<IGraphic> { _topDim, _rightDim, _bottomDim, _leftDim };
            list.AddRange(_cornerDimGraphics);
            list.Add(_fillDim);
            return list;
        } 
        #endregion BoxVisuals

        #region Visibility Checks

        /// <summary>
        /// True only when every normal graphic (fill included) and every highlighted graphic is
        /// hidden and every gray graphic is shown.
        /// </summary>
        public bool IsGray()
        {
            var normalGraphics = GetAllNormalGraphics();
            var highLightGraphics = GetAllHighlightGraphics();
            var grayGraphics = GetAllGrayGraphics();

            if (normalGraphics.Any(normalGraphic => normalGraphic.Visible))
            {
                return false;
            }
            if (highLightGraphics.Any(highlightGraphic => highlightGraphic.Visible))
            {
                return false;
            }
            if (grayGraphics.Any(grayGraphic => !grayGraphic.Visible))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches the state left by Highlight after ShowBox: normal edges and corners hidden,
        /// normal fill shown, every highlighted graphic shown and every gray graphic hidden.
        /// </summary>
        public bool IsHighlighted()
        {
            var normalGraphics = GetAllNormalGraphics(false);
            var highLightGraphics = GetAllHighlightGraphics();
            var grayGraphics = GetAllGrayGraphics();

            if (normalGraphics.Any(normalGraphic => normalGraphic.Visible))
            {
                return false;
            }
            if (!_fill.Visible)
            {
                return false;
            }
            if (highLightGraphics.Any(highlightGraphic => !highlightGraphic.Visible))
            {
                return false;
            }
            if (grayGraphics.Any(grayGraphic => grayGraphic.Visible))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only in the state left by ShowBox: all normal graphics shown, all highlighted and
        /// gray graphics hidden.
        /// </summary>
        public bool IsDefault()
        {
            var normalGraphics = GetAllNormalGraphics();
            var highLightGraphics = GetAllHighlightGraphics();
            var grayGraphics = GetAllGrayGraphics();

            if (normalGraphics.Any(normalGraphic => !normalGraphic.Visible))
            {
                return false;
            }
            if (highLightGraphics.Any(highlightGraphic => highlightGraphic.Visible))
            {
                return false;
            }
            if (grayGraphics.Any(grayGraphic => grayGraphic.Visible))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True if any one of the three sets is fully shown. A set that is only partly shown does
        /// not count.
        /// </summary>
        public bool IsVisible()
        {
            var normalGraphics = GetAllNormalGraphics();
            var highLightGraphics = GetAllHighlightGraphics();
            var grayGraphics = GetAllGrayGraphics();

            if (normalGraphics.All(normalGraphic => normalGraphic.Visible))
            {
                return true;
            }
            if (highLightGraphics.All(highlightGraphic => highlightGraphic.Visible))
            {
                return true;
            }
            if (grayGraphics.All(grayGraphic => grayGraphic.Visible))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the point against the rectangle computed in the last layout.
        /// </summary>
        public bool HitTest(Point p)
        {
            return _baseRect.Contains(p);
        } 
        #endregion Visibility Checks

        #region Visibility Changes

        /// <summary>
        /// Enables only the base rectangle, which is the graphic that receives presses.
        /// </summary>
        public void Enable()
        {
            BaseRectGraphic.Enable();
        }

        private void SetInvisible(IEnumerable<IGraphic> list)
        {
            foreach (var graphic in list)
            {
                graphic.Visible = false;
            }
        }

        private void SetVisible(IEnumerable<IGraphic> list)
        {
            foreach (var graphic in list)
            {
                graphic.Visible = true;
            }
        }

        public void HideBox()
        {
            SetInvisible(GetAllNormalGraphics());
            SetInvisible(GetAllHighlightGraphics());
            SetInvisible(GetAllGrayGraphics());
        }

        public void ShowBox()
        {
            SetVisible(GetAllNormalGraphics());
            SetInvisible(GetAllHighlightGraphics());
            SetInvisible(GetAllGrayGraphics());
        }

        /// <summary>
        /// Shows the highlighted edges and corners over the normal fill and hides the normal edges
        /// and corners. The gray set is left unchanged.
        /// </summary>
        public void Highlight()
        {
            SetVisible(GetAllHighlightGraphics());
            SetInvisible(GetAllNormalGraphics(false));
        }

        /// <summary>
        /// Reverses Highlight. The normal fill was never hidden, so only edges and corners change.
        /// </summary>
        public void Unhighlight()
        {
            SetInvisible(GetAllHighlightGraphics());
            SetVisible(GetAllNormalGraphics(false));
        }

        /// <summary>
        /// Shows the gray set and hides the whole normal set, fill included. The highlighted set is
        /// left unchanged.
        /// </summary>
        public void Gray()
        {
            SetVisible(GetAllGrayGraphics());
            SetInvisible(GetAllNormalGraphics());
        }

        public void Ungray()
        {
            SetInvisible(GetAllGrayGraphics());
            SetVisible(GetAllNormalGraphics());
        }

        #endregion Visibility Changes

        /// <summary>
        /// Setting _disposing first stops Update from doing more work. A non-null
        /// _cornerDimGraphics means CreateMedia has finished, so every graphic and the base
        /// rectangle exist and can be disposed. The press handlers are removed before the base
        /// rectangle is disposed.
        /// </summary>
        public override void Dispose()
        {
            _disposing = true;

            if (_cornerDimGraphics != null)
            {
                foreach (var normalGraphic in GetAllNormalGraphics())
                {
                    normalGraphic.Dispose();
                }
                foreach (var highLightGraphic in GetAllHighlightGraphics())
                {
                    highLightGraphic.Dispose();
                }
                foreach (var grayGraphic in GetAllGrayGraphics())
                {
                    grayGraphic.Dispose();
                }

                BaseRectGraphic.PressBegan -= BaseRectPressBegan;
                BaseRectGraphic.PressEnded -= BaseRectPressEnded;
                BaseRectGraphic.Pressed -= BaseRectPressed;
                BaseRectGraphic.Dispose();
            }
            
            base.Dispose();
        }

        /// <summary>
        /// Switches the box to its highlighted look before forwarding the press as coming from this
        /// box.
        /// </summary>
        private void BaseRectPressBegan(object sender, PressEventArgs args)
        {
            Highlight();
            _pressBegan.RaiseEvent(this, new PressEventArgs());
        }

        private void BaseRectPressEnded(object sender, PressEventArgs args)
        {
            Unhighlight();
            _pressEnded.RaiseEvent(this, new PressEventArgs());
        }

        private void BaseRectPressed(object sender, PressEventArgs args)
        {
            _pressed.RaiseEvent(this, new PressEventArgs());
        }

        /// <summary>
        /// Starts a download for every created graphic, 27 in all, base rectangle included. Each
        /// call adds a wait event to _downloadWaitEvents.
        /// </summary>
        private void DownloadGraphics()
        {
            DownloadSprite(_topLeftCorner);
            DownloadSprite(_topRightCorner);
            DownloadSprite(_bottomLeftCorner);
            DownloadSprite(_bottomRightCorner);

            DownloadSprite(_top);
            DownloadSprite(_right);
            DownloadSprite(_left);
            DownloadSprite(_bottom);
            DownloadSprite(_fill);

            DownloadSprite(_topLeftCornerHi);
            DownloadSprite(_topRightCornerHi);
            DownloadSprite(_bottomLeftCornerHi);
            DownloadSprite(_bottomRightCornerHi);

            DownloadSprite(_topHi);
            DownloadSprite(_rightHi);
            DownloadSprite(_leftHi);
            DownloadSprite(_bottomHi);

            DownloadSprite(_topLeftCornerDim);
            DownloadSprite(_topRightCornerDim);
            DownloadSprite(_bottomLeftCornerDim);
            DownloadSprite(_bottomRightCornerDim);

            DownloadSprite(_topDim);
            DownloadSprite(_rightDim);
            DownloadSprite(_leftDim);
            DownloadSprite(_bottomDim);
            DownloadSprite(_fillDim);

            DownloadSprite(BaseRectGraphic);
        }

        #region IDownloadable

        /// <summary>
        /// False while no download has been recorded. Otherwise true once every recorded download
        /// reports complete.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                if (_downloadWaitEvents.Count > 0)
                {
                    return _downloadWaitEvents.All(downloadWaitEvent => downloadWaitEvent.IsDownloaded);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns a wait event over this whole component. It relies on the IsDownloaded check
        /// above.
        /// </summary>
        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader { get; private set; }

        #endregion IDownloadable

        #region ILayoutRequired

        /// <summary>
        /// Becomes true when Layout clears _isLayoutNeeded. DownloadSprite sets that flag again.
        /// </summary>
        public bool IsLayoutCompleted
        {
            get { return !_isLayoutNeeded; }
        }

        public LayoutWaitEvent LayoutFinished()
        {
            return new LayoutWaitEvent(this);
        }

        #endregion ILayoutRequired

        #region ISprite

        /// <summary>
        /// Location and ScreenLocation come from the base rectangle, so they are available only
        /// after CreateMedia has run.
        /// </summary>
        public Point Location { get { return BaseRectGraphic.Location; } }
        
        public Point ScreenLocation { get { return BaseRectGraphic.ScreenLocation; } }
        #endregion ISprite
    }
}
