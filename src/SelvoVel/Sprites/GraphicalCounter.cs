/*
 * Shows an integer as a row of digit graphics made by the graphic factory and owned as children.
 * Setting Number disposes the old digit graphics and builds new ones in ShowDigits, which also
 * sizes the counter to fit the row. Highlight state and effect are kept on the counter and copied
 * onto each digit as it is made, so a rebuilt number looks the same as the old one.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using Uniject.ActivityFramework;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A number shown with digit graphics (named the media name plus the digit), digitOffset
    /// apart, padded with zeros to the minimum number of digits.
    /// </summary>
    public class GraphicalCounter : Sprite, IGraphicalCounter
    {
        private readonly IGraphicFactory _graphicFactory;
        private readonly FlashManager _flashManager;
        private readonly IMediaSet _mediaSet;
        private readonly int _digitOffset;
        private readonly int _minimumNumberOfDigits;
        private readonly List<IGraphic> _digits = new List<IGraphic>();
        /// <summary>
        /// Starts at -1 with no digits, so the first set of Number always builds digits.
        /// </summary>
        private int _number = -1;

        public GraphicalCounter(IGraphicFactory graphicFactory, IMediaSet mediaSet, string mediaName, IImageController imageController, int digitOffset, int minimumNumberOfDigits,
            FlashManager flashManager, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager)
            : base(mediaName, null, imageController, layoutManager, tweenFactory, stateManager)
        {
            _graphicFactory = graphicFactory;
            _flashManager = flashManager;
            _mediaSet = mediaSet;
            _digitOffset = digitOffset;
            _minimumNumberOfDigits = minimumNumberOfDigits;
            imageController.InitializeEmpty();
        }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Graphic; }
        }

        public override int NaturalWidth
        {
            get { return (int)Width; }
        }

        public override int NaturalHeight
        {
            get { return (int)Height; }
        }

        /// <summary>
        /// Setting it shows the new number's digits.
        /// </summary>
        public int Number
        {
            get { return _number; }
            set
            {
                // A repeated value is skipped only once digits exist.
                if (value == _number && _digits.Count > 0)
                {
                    return;
                }

                _number = value;
                ShowDigits();
            }
        }

        public override bool IsDownloaded
        {
            // With no digits yet this is true.
            get { return _digits.All(digit => digit.IsDownloaded); }
        }

        public void FlashHighlight()
        {
            this.StartFlashing();
        }

        public void FlashHighlightStop()
        {
            this.StopFlashing();
        }

        void IGraphicalCounter.Resize(double scaleFactor)
        {
            Resize(scaleFactor, true);
        }

        void IGraphicalCounter.SetParent(ISprite parent)
        {
            ChangeParentTo(parent);
        }

        /// <summary>
        /// Sets the highlight effect of every digit, now and for the digits to come.
        /// </summary>
        public void SetHighlightEffect(IEffect effect)
        {
            HighlightEffect = effect;
            _digits.ForEach(digit => digit.HighlightEffect = effect);
        }

        #region IHighlightable

        public bool IsHighlighted { get; set; }

        public bool IsFlashing { get; set; }

        public IEffect HighlightEffect { get; set; }

        public void _Highlight()
        {
            _digits.ForEach(digit => digit.Highlight());
        }

        public void _Unhighlight()
        {
            _digits.ForEach(digit => digit.Unhighlight());
        }

        public void AddToFlashManager()
        {
            _flashManager.StartFlashing(this);
        }

        public void RemoveFromFlashManager()
        {
            _flashManager.StopFlashing(this);
        }

        #endregion

        private void ShowDigits()
        {
            // Old digits are disposed before new ones are made, so every change of number
            // recreates every digit graphic.
            _digits.ForEach(digit => digit.Dispose());
            _digits.Clear();

            // Example: 7 with a minimum of two digits gives "07", so the graphics named MediaName
            // + "0" and MediaName + "7" are made.
            var text = _number.ToString().PadLeft(_minimumNumberOfDigits, '0');
            for (int i = 0; i < text.Length; i++)
            {
                var digit = _graphicFactory.Create(_mediaSet, MediaName + text[i], this);
                // Each digit sits at i times the offset: 0, 16, 32 for an offset of 16.
                digit.Location = new Point(i * _digitOffset, 0);
                if (HighlightEffect != null)
                {
                    digit.HighlightEffect = HighlightEffect;
                }
                // If the counter is already highlighted, each new digit is highlighted too, so a
                // changing number stays lit.
                if (IsHighlighted)
                {
                    digit.Highlight();
                }
                _digits.Add(digit);
            }

            // Every digit but the last takes the offset and the last takes its own width: three
            // digits 16 apart, with the last 14 wide, give 46.
            Width = _digits.Count == 0 ? 0 : (_digits.Count - 1) * _digitOffset + _digits.Last().Width;
            // Height is that of the tallest digit; an empty row is 0 by 0.
            Height = _digits.Count == 0 ? 0 : _digits.Max(digit => digit.Height);
        }
    }
}
