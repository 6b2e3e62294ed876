/*
 * Shows a row of progress dots drawn from a fixed pool made in the constructor. Each dot is four
 * graphics on a shared center pane inside a container rectangle. Initialize lays the whole pool
 * out left to right and sizes the container for it. Setting NumDots then shows the first NumDots
 * dots, hides the rest and shifts the center pane so the visible ones stay centered. SetStatus
 * forwards a status to one dot, and every graphic created is also collected for download tracking.
 */
using ValneRex.Components;
using ValneRex.Manager;
using System;
using System.Collections.Generic;

using ValneRex.Sprites;
using QuaviTix;
using SelvoVel.Media;
using ValneRex.Media;
using ValneRex.Factory;
using ValneRex.Event;

namespace SelvoVel.Sprites
{
    public class ProgressDots : IProgressDots, IDownloadable, ISpritesUsed
    {
        public const int MAX_DOTS = 12;
        /// <summary>
        /// Fixed pool sized at construction; NumDots chooses how many of its dots show.
        /// </summary>
        protected ProgressDot[] _dots;

        private readonly int _dotGap;

        /// <summary>
        /// Top-level rectangle, created without a parent. _centerPane is its child and holds every
        /// dot graphic, so moving the pane shifts all the dots together.
        /// </summary>
        private readonly IRectangleSprite _container;
        private readonly IRectangleSprite _centerPane;
        /// <summary>
        /// Every graphic created for the dots, four per dot, returned as-is by GetSpritesUsed.
        /// </summary>
        private readonly List<IDownloadable> _spritesUsed;

        public event EventHandler<EventArgs> OnComplete;
        public event EventHandler<EventArgs> OnProgressUpdate;
        
        /// <summary>
        /// Starts at 0, so every dot counts as hidden until NumDots is set.
        /// </summary>
        private int _numDots;

        private ISprite _parent;

        public ProgressDots(
            GlobalMediaContainer globalMediaContainer,
            IGraphicFactory graphicFactory,
            IRectangleFactory rectangleFactory,
            int numberDots = MAX_DOTS,
            int dotGap = 0)
        {
            _dotGap = dotGap;
            // A pool larger than MAX_DOTS is accepted here, but AttachToNavBar then returns false
            // and the NumDots setter rejects any value above MAX_DOTS.
            _dots = new ProgressDot[numberDots];
            
            _container = rectangleFactory.Create(null);
            _container.ZIndex = 100;

            // A 1 x 1 pane that serves as the shared origin for all the dots.
            _centerPane = rectangleFactory.Create(_container);
            _centerPane.Width = 1;
            _centerPane.Height = 1;

            var mediaSet = globalMediaContainer.MediaSet;
            _spritesUsed = new List<IDownloadable>();

            // Each dot gets its own four graphics, all parented to the center pane.
            for (int i = 0; i < numberDots; i += 1)
            {
                var neutral = graphicFactory.Create(mediaSet, "ProgressDot_Neutral", _centerPane);
                var correct = graphicFactory.Create(mediaSet, "ProgressDot_Correct", _centerPane);
                var incorrect = graphicFactory.Create(mediaSet, "ProgressDot_Incorrect", _centerPane);
                var correctOn2ndAttempt = graphicFactory.Create(mediaSet, "ProgressDot_CorrectOn2ndAttempt", _centerPane);
                
                _dots[i] = new ProgressDot(neutral, correct, incorrect, correctOn2ndAttempt);

                _spritesUsed.Add(neutral);
                _spritesUsed.Add(correct);
                _spritesUsed.Add(incorrect);
                _spritesUsed.Add(correctOn2ndAttempt);
            }
        }

        protected ProgressDots()
        {
        }

        public int NumDots
        {
            get { return _numDots; }
            set
            {
                // Above MAX_DOTS or the pool size the dots are hidden and _numDots keeps its
                // previous value, so SetDotsNumber never indexes past _dots.
                if (value > MAX_DOTS || value > _dots.Length)
                {
                    Hide();
                }
                else
                {
                    _numDots = value;
                    SetDotsNumber();
                    CenterDots();
                    Show();
                }
            }
        }

        public ProgressStatus GetStatus(int index)
        {
            // The array is indexed directly, so an index outside the pool throws
            // IndexOutOfRangeException.
            return _dots[index].ItemStatus;
        }

        /// <summary>
        /// Pool slots not shown, e.g. 12 - 8 = 4.
        /// </summary>
        private int NumHidden { get { return _dots.Length - NumDots; } }
       
        public ISprite Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                _container.ChangeParentTo(_parent);
                CenterOnParent();
            }
        }

        /// <summary>
        /// Needs at least one dot, because the container size reads _dots[0]. With gap 4 and width
        /// 20 the offsets are 2, 26, 50 and so on. The container spans the whole pool, 12 * (20 +
        /// 4) = 288, whatever NumDots later becomes.
        /// </summary>
        public void Initialize()
        {
            double offset = _dotGap / 2d;
            foreach (var dot in _dots)
            {
                dot.Initialize(offset);
                offset += _dotGap + dot.Width;
            }

            _container.Width = _dots.Length * (_dots[0].Width + _dotGap);
            _container.Height = _dots[0].Height;
        }

        private void SetDotsNumber()
        {
            // Shows the dots below NumDots and hides the rest. NumDots never exceeds the pool
            // here, because the setter turns away larger values.
            for (int i = 0; i < NumDots; i += 1)
            {
                _dots[i].Show();
            }
            for (int i = NumDots; i < _dots.Length; i += 1)
            {
                _dots[i].Hide();
            }
        }

        private void CenterDots()
        {
            // Shifts the pane right by half the width of the hidden dots, so the visible ones
            // center in the full-pool container. 4 hidden with NaturalWidth 20 and gap 4 gives 4 *
            // 24 / 2 = 48.
            _centerPane.Location = new Point((NumHidden * (_dots[0].NaturalWidth + _dotGap)) / 2 , 0);
        }

        public virtual void SetStatus(ProgressStatus itemStatus, int index)
        {
            // Indices past the pool are ignored. Only that dot's graphics change, not NumDots or
            // the layout.
            if (index < _dots.Length)
            {
                _dots[index].SetStatus(itemStatus);
            }
        }

        public Point Location
        {
            get
            {
                return _container.Location;
            }
            set
            {
                _container.Location = value;
            }
        }

        public double Width
        {
            get
            {
                if (_container != null)
                {
                    return _container.Width;
                }
                throw new NullReferenceException("_container is not initialized." +
                    " Call Initialize() before getting Width.");
            }
        }

        public void Hide()
        {
            _container.Visible = false;
        }

        public void Show()
        {
            _container.Visible = true;
        }

        public bool AttachToNavBar(ISprite navbar)
        {
            // The container is reparented and _parent stored even when false is returned. With no
            // dots, or more than MAX_DOTS, the row is hidden instead of centered.
            _container.ChangeParentTo(navbar);
            _parent = navbar;

            if (_dots == null || _dots.Length == 0 ||
                _dots.Length > MAX_DOTS)
            {
                _container.Visible = false;
                return false;
            }

            CenterOnParent();
            return true;
        }

        public void CenterOnOrientation(int centerAt)
        {
            CenterOnScreenAtY(centerAt);
        }

        /// <summary>
        /// Centers horizontally on a fixed screen width: a 288-wide container gives x = 256. Does
        /// nothing for an empty pool.
        /// </summary>
        public void CenterOnScreenAtY(int y)
        {
            if (_dots == null || _dots.Length == 0)
            {
                return;
            }

            var middleX = (800 - _container.Width) / 2;
            _container.Location = new Point(middleX, y);
        }

        /// <summary>
        /// Parent 800 x 100 and container 288 x 20 give (256, 40). With no parent the container is
        /// not moved.
        /// </summary>
        public void CenterOnParent()
        {
            if (_parent == null)
                return;

            var parentWidth = _parent.Width;
            var thisWidth = _container.Width;
            var leftAfterCentered = (parentWidth - thisWidth) / 2;
            var parentHeight = _parent.Height;
            var thisHeight = _container.Height;
            var topAfterCentered = (parentHeight - thisHeight) / 2;
            
            _container.Location = new Point(leftAfterCentered, topAfterCentered);
        }

        public void Dispose()
        {
            // Each dot disposes its own four graphics; the container and the pane are left as they
            // are.
            foreach (var dot in _dots)
            {
                dot.Dispose();
            }
        }

        public bool IsDownloaded { 
            get {
                // Starts true, so an empty pool counts as downloaded. Every dot is checked, with
                // no early exit.
                var result = true;
                foreach (var dot in _dots)
                {
                    result &= dot.IsDownloaded;
                }
            return result;
            }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader { get; private set; }

        public List<IDownloadable> GetSpritesUsed()
        {
            // Returns the internal list itself, so any change a caller makes affects it.
            return _spritesUsed;
        }
    }
}
