using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A pane whose items scroll up and down under a fixed window. The items sit on a content
    /// rectangle inside the pane, moved up by the scroll location; a scroll bar on the right holds
    /// the up and down buttons and the slider between them, shown only when the items are taller
    /// than the pane. The buttons, dragging the slider, the wheel and (when enabled) dragging the
    /// content scroll it.
    /// </summary>
    public class VerticalScrollPane : IVerticalScrollPane
    {
        private const double DefaultBarWidth = 20;

        private readonly IRectangleSprite _pane;
        private readonly IRectangleSprite _content;
        private readonly IRectangleSprite _bar;
        private readonly double _height;
        private readonly bool _scaleSlider;
        private readonly Dictionary<IVisibleComponent, Point> _items = new Dictionary<IVisibleComponent, Point>();
        private readonly List<IVisibleComponent> _itemOrder = new List<IVisibleComponent>();

        private ISprite _upButton;
        private ISprite _downButton;
        private ISprite _slider;
        private double _scrollLocation;
        private double _maxScrollLocation;
        private double _sliderWidthOffset;
        private Color _paneBackgroundColor = new Color(255, 255, 255);
        private Color _scrollBarColor = new Color(200, 200, 200);
        private Color _maskColor = new Color(255, 255, 255);
        private Color _sliderColor = new Color(128, 128, 128);
        private Color _sliderPressedColor = new Color(96, 96, 96);
        private double _dragStartY;
        private double _dragStartScroll;

        public VerticalScrollPane(IRectangleFactory rectangleFactory, double width, double height, Color? maskColor, ISprite up, ISprite down, ISprite slider, ISprite scrollBar, bool scaleSlider)
        {
            _height = height;
            _scaleSlider = scaleSlider;
            ScrollIncrement = 20;

            _pane = rectangleFactory.Create(new Rect(0, 0, width, height));
            _pane.SetColor(_paneBackgroundColor);
            _content = rectangleFactory.Create(new Rect(0, 0, width, height), _pane);
            _content.SetColor(new Color(0, 0, 0, 0));
            _content.PressBegan += ContentPressBegan;
            _content.PressMoved += ContentPressMoved;

            _bar = rectangleFactory.Create(new Rect(width - DefaultBarWidth, 0, DefaultBarWidth, height), _pane);
            _bar.ZIndex = 2;
            _bar.SetColor(_scrollBarColor);
            if (scrollBar != null)
            {
                scrollBar.ChangeParentTo(_bar);
                scrollBar.Location = scrollBar.RegPoint;
            }

            if (maskColor.HasValue)
            {
                MaskColor = maskColor.Value;
            }

            SetButtonSprites(up ?? rectangleFactory.Create(new Rect(0, 0, DefaultBarWidth, DefaultBarWidth)),
                down ?? rectangleFactory.Create(new Rect(0, 0, DefaultBarWidth, DefaultBarWidth)));
            SetSlider(slider ?? rectangleFactory.Create(new Rect(0, 0, DefaultBarWidth, DefaultBarWidth)));
            UpdateMaxScrollLoc();
        }

        public Point Location
        {
            get { return _pane.Location; }
            set
            {
                _pane.Location = value;
                RecalculateLocation();
            }
        }

        public double X
        {
            get { return _pane.Location.X; }
        }

        public double Y
        {
            get { return _pane.Location.Y; }
        }

        /// <summary>
        /// The whole pane's size, scroll bar included.
        /// </summary>
        public double Width
        {
            get { return _pane.Width; }
        }

        public double Height
        {
            get { return _pane.Height; }
        }

        public bool Visible
        {
            get { return _pane.Visible; }
            set { _pane.Visible = value; }
        }

        public int ZIndex
        {
            get { return _pane.ZIndex; }
            set { _pane.ZIndex = value; }
        }

        public double VisibleWidth
        {
            get { return _pane.Width - (IsScrollbarVisible ? GetScrollBarWidth() : 0); }
        }

        public bool IsScrollbarVisible
        {
            get { return _maxScrollLocation > 0; }
        }

        public ISprite UpButton
        {
            get { return _upButton; }
        }

        public ISprite DownButton
        {
            get { return _downButton; }
        }

        public ISprite SliderButton
        {
            get { return _slider; }
        }

        public int ScrollIncrement { get; set; }

        /// <summary>
        /// From 0 (top) to 1 (bottom). A pane whose items all fit shows its bottom: 1.
        /// </summary>
        public double ScrollPercentage
        {
            get { return _maxScrollLocation > 0 ? _scrollLocation / _maxScrollLocation : 1; }
        }

        /// <summary>
        /// How far the content is scrolled up, in pixels.
        /// </summary>
        public double ScrollLocation
        {
            get { return _scrollLocation; }
        }

        /// <summary>
        /// Dragging the content scrolls it.
        /// </summary>
        public bool TouchScrollEnabled
        {
            get { return _content.IsEnabled; }
            set
            {
                if (value)
                {
                    _content.Enable();
                }
                else
                {
                    _content.Disable();
                }
            }
        }

        public Color PaneBackgroundColor
        {
            get { return _paneBackgroundColor; }
            set
            {
                _paneBackgroundColor = value;
                _pane.SetColor(value);
            }
        }

        public Color ScrollBarColor
        {
            get { return _scrollBarColor; }
            set
            {
                _scrollBarColor = value;
                _bar.SetColor(value);
            }
        }

        /// <summary>
        /// The colour of what covers the items outside the window.
        /// </summary>
        public Color MaskColor
        {
            get { return _maskColor; }
            set { _maskColor = value; }
        }

        public void ChangeParentTo(ISprite parentSprite, bool forceImmediateSpriteReorder = false)
        {
            _pane.ChangeParentTo(parentSprite, forceImmediateSpriteReorder);
            RecalculateLocation();
        }

        public void AddItem(IVisibleComponent c, double xOffset = 0, double yOffset = 0)
        {
            AddItem(c, new Point(xOffset, yOffset));
        }

        /// <summary>
        /// The item goes on the content below the items added before it, moved by the offset; a
        /// sprite becomes the content's child.
        /// </summary>
        public void AddItem(IVisibleComponent c, Point offsetLoc)
        {
            if (!_items.ContainsKey(c))
            {
                _itemOrder.Add(c);
            }
            _items[c] = offsetLoc;
            // The pane scrolls only up and down: a text without a width of its own that is wider
            // than the visible area wraps at it.
            var text = c as IText;
            if (text != null && text.Width == text.NaturalWidth && text.Width > VisibleWidth - offsetLoc.X)
            {
                text.Width = VisibleWidth - offsetLoc.X;
                text.WordWrap = true;
            }
            var sprite = c as ISprite;
            if (sprite != null)
            {
                sprite.ChangeParentTo(_content);
                sprite.ZIndex = 1;
            }
            UpdateMaxScrollLoc();
        }

        public void AddCenteredItem(IVisibleComponent c)
        {
            var sprite = c as ISprite;
            var width = sprite != null ? sprite.Width : 0;
            AddItem(c, (VisibleWidth - width) / 2, 0);
        }

        public void RemoveItem(IVisibleComponent c)
        {
            if (_items.Remove(c))
            {
                _itemOrder.Remove(c);
                var sprite = c as ISprite;
                if (sprite != null && sprite.ParentSprite == _content)
                {
                    sprite.ChangeParentTo(null);
                }
                UpdateMaxScrollLoc();
            }
        }

        /// <summary>
        /// Puts the items one below the other, each at its offset from the bottom of the one before
        /// as their sizes are now, under the current scroll.
        /// </summary>
        public void RecalculateLocation()
        {
            _content.Location = new Point(0, -_scrollLocation);
            var top = 0.0;
            foreach (var item in _itemOrder.ToList())
            {
                var offset = _items[item];
                PlaceItem(item, new Point(offset.X, top + offset.Y));
                top += offset.Y + HeightOf(item);
            }
            PlaceSlider();
        }

        private static double HeightOf(IVisibleComponent item)
        {
            // A paragraph component is as tall as its text.
            var paragraph = item as IParagraphWithHotspots;
            var sprite = paragraph != null ? paragraph.CurrentParagraph : item as ISprite;
            return sprite != null ? sprite.Height : 0;
        }

        private void PlaceItem(IVisibleComponent item, Point offset)
        {
            if (item is ISprite)
            {
                item.Location = offset;
            }
            else
            {
                item.Location = new Point(_content.ScreenX + offset.X, _content.ScreenY + offset.Y);
            }
        }

        public void ScrollWheelMoved(object sender, ScrollWheelEventArgs args)
        {
            ScrollTo(_scrollLocation - args.Delta * ScrollIncrement);
        }

        /// <summary>
        /// Up and down buttons go at the top and bottom of the scroll bar and scroll by the
        /// increment when pressed.
        /// </summary>
        public void SetButtonSprites(ISprite upBtn, ISprite downBtn)
        {
            if (_upButton != null)
            {
                _upButton.Pressed -= UpPressed;
            }
            if (_downButton != null)
            {
                _downButton.Pressed -= DownPressed;
            }

            _upButton = upBtn;
            _downButton = downBtn;

            _upButton.ChangeParentTo(_bar);
            _upButton.Location = _upButton.RegPoint;
            _upButton.ZIndex = 1;
            _upButton.Pressed += UpPressed;
            _upButton.Enable();

            _downButton.ChangeParentTo(_bar);
            _downButton.Location = new Point(_downButton.RegPoint.X, _height - _downButton.Height + _downButton.RegPoint.Y);
            _downButton.ZIndex = 1;
            _downButton.Pressed += DownPressed;
            _downButton.Enable();

            PlaceSlider();
        }

        private void SetSlider(ISprite slider)
        {
            _slider = slider;
            _slider.ChangeParentTo(_bar);
            _slider.ZIndex = 1;
            _slider.SetColor(_sliderColor);
            _slider.PressBegan += SliderPressBegan;
            _slider.PressMoved += SliderPressMoved;
            _slider.PressEnded += SliderPressEnded;
            _slider.Enable();
        }

        public void SetSliderColor(Color slider)
        {
            _sliderColor = slider;
            _slider.SetColor(slider);
        }

        public void SetSliderPressedColor(Color sliderPressed)
        {
            _sliderPressedColor = sliderPressed;
        }

        public void SetSliderWidthOffset(double offset)
        {
            _sliderWidthOffset = offset;
            PlaceSlider();
        }

        public double GetScrollBarWidth()
        {
            return _bar.Width;
        }

        public void SetScrollPercentage(double percentage)
        {
            ScrollTo(percentage * _maxScrollLocation);
        }

        /// <summary>
        /// Scrolls so the content's point posY is at the top.
        /// </summary>
        public void SetScrollByPosition(double posY)
        {
            ScrollTo(posY);
        }

        /// <summary>
        /// Scrolls over scrollTimeInMs to put scrollLoc offsetFromTop below the top.
        /// </summary>
        public WaitEvent SmoothScrollTo(double scrollLoc, float scrollTimeInMs = 1500f, double offsetFromTop = 80)
        {
            var target = Clamp(scrollLoc - offsetFromTop);
            var waitEvent = _content.MoveTo(new Point(0, -target), scrollTimeInMs);
            _scrollLocation = target;
            PlaceSlider();
            return waitEvent;
        }

        /// <summary>
        /// Measures the items again: the content's height sets how far it scrolls.
        /// </summary>
        public void UpdateMaxScrollLoc()
        {
            _maxScrollLocation = Math.Max(0, ContentHeight - _height);
            _content.Height = Math.Max(_height, ContentHeight);
            _bar.Visible = IsScrollbarVisible;
            ScrollTo(_scrollLocation);
        }

        private double ContentHeight
        {
            get
            {
                return _itemOrder.Sum(item => _items[item].Y + HeightOf(item));
            }
        }

        private double Clamp(double scrollLocation)
        {
            return Math.Max(0, Math.Min(_maxScrollLocation, scrollLocation));
        }

        private void ScrollTo(double scrollLocation)
        {
            _scrollLocation = Clamp(scrollLocation);
            RecalculateLocation();
        }

        /// <summary>
        /// The slider runs between the buttons; scaled, its height shows how much of the content
        /// is in the window.
        /// </summary>
        private void PlaceSlider()
        {
            if (_slider == null || _upButton == null || _downButton == null)
            {
                return;
            }

            var top = _upButton.Height;
            var track = Math.Max(0, _height - _upButton.Height - _downButton.Height);
            if (_scaleSlider && ContentHeight > 0)
            {
                _slider.Height = Math.Max(10, track * Math.Min(1, _height / ContentHeight));
            }
            _slider.Width = Math.Max(1, _bar.Width - _sliderWidthOffset);
            var travel = Math.Max(0, track - _slider.Height);
            _slider.Location = new Point(_sliderWidthOffset / 2 + _slider.RegPoint.X, top + travel * ScrollPercentage + _slider.RegPoint.Y);
        }

        private void UpPressed(object sender, PressEventArgs e)
        {
            ScrollTo(_scrollLocation - ScrollIncrement);
        }

        private void DownPressed(object sender, PressEventArgs e)
        {
            ScrollTo(_scrollLocation + ScrollIncrement);
        }

        private void SliderPressBegan(object sender, PressEventArgs e)
        {
            _dragStartY = e.Point.Y;
            _dragStartScroll = _scrollLocation;
            _slider.SetColor(_sliderPressedColor);
        }

        private void SliderPressMoved(object sender, PressEventArgs e)
        {
            var travel = _height - _upButton.Height - _downButton.Height - _slider.Height;
            if (travel > 0)
            {
                ScrollTo(_dragStartScroll + (e.Point.Y - _dragStartY) / travel * _maxScrollLocation);
            }
        }

        private void SliderPressEnded(object sender, PressEventArgs e)
        {
            _slider.SetColor(_sliderColor);
        }

        private void ContentPressBegan(object sender, PressEventArgs e)
        {
            _dragStartY = e.Point.Y;
            _dragStartScroll = _scrollLocation;
        }

        private void ContentPressMoved(object sender, PressEventArgs e)
        {
            if (TouchScrollEnabled)
            {
                ScrollTo(_dragStartScroll - (e.Point.Y - _dragStartY));
            }
        }

        public void Dispose()
        {
            _pane.Dispose();
        }
    }
}
