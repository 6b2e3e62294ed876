using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// Items that drop one by one through the area between MinCoordinates and MaxCoordinates,
    /// every timeBetweenItems milliseconds, each taking FallingSpeed milliseconds to fall. An item
    /// is a background animation (Vars["name"] holds its name) with an optional clickable area and
    /// its foreground (a graphic, a text or an animation, by the factory that built the component)
    /// as children. A click on a correct item plays its animation, on another one dims it; either
    /// way the item takes no more clicks until it has landed and is dropped again. The component
    /// completes when CorrectClicks reaches TargetAmount.
    /// </summary>
    public class FallingItemsComponent : IFallingItemsComponent
    {
        private static readonly Color Dimmed = new Color(128, 128, 128);
        private static readonly Color Initial = Colors.White;

        private readonly IActivityTimerFactory _timerFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly IRandomFactory _randomFactory;
        private readonly IGraphicFactory _graphicFactory;
        private readonly ITextFactory _textFactory;
        private readonly IRectangleFactory _rectangleFactory;

        private readonly List<IRectangleSprite> _clickableAreas = new List<IRectangleSprite>();
        private readonly List<ISprite> _foregrounds = new List<ISprite>();
        private readonly List<bool> _clicked = new List<bool>();
        private IRectangleSprite _container;
        private IActivityTimer _dropTimer;
        private List<int> _xPositions;
        private int _maxItemsBetweenCorrects;
        private int _itemsSinceCorrect;
        private Rect _foregroundArea;

        public event System.EventHandler<FallingItemsEventArgs> OnCorrectAnswerClicked;

        public event System.EventHandler<FallingItemsEventArgs> OnIncorrectAnswerClicked;

        public event System.EventHandler<FallingItemsEventArgs> OnCompleted;

        /// <summary>
        /// Graphic foregrounds.
        /// </summary>
        public FallingItemsComponent(IActivityTimerFactory timerFactory, IAnimationFactory animationFactory, IRandomFactory randomFactory, IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory)
            : this(timerFactory, animationFactory, randomFactory, rectangleFactory)
        {
            _graphicFactory = graphicFactory;
        }

        /// <summary>
        /// Text foregrounds showing the foreground media names.
        /// </summary>
        public FallingItemsComponent(IActivityTimerFactory timerFactory, IAnimationFactory animationFactory, IRandomFactory randomFactory, ITextFactory textFactory, IRectangleFactory rectangleFactory)
            : this(timerFactory, animationFactory, randomFactory, rectangleFactory)
        {
            _textFactory = textFactory;
        }

        /// <summary>
        /// Animation foregrounds.
        /// </summary>
        public FallingItemsComponent(IActivityTimerFactory timerFactory, IAnimationFactory animationFactory, IRandomFactory randomFactory, IRectangleFactory rectangleFactory)
        {
            _timerFactory = timerFactory;
            _animationFactory = animationFactory;
            _randomFactory = randomFactory;
            _rectangleFactory = rectangleFactory;
            FallingItems = new List<ISprite>();
            _currentFalling = new List<int>();
            _notFalling = new List<int>();
            CorrectNames = new List<string>();
            _clickableAreaIndex = -1;
            _foregroundIndex = -1;
        }

        #region Properties

        public Color DimmedColor
        {
            get { return Dimmed; }
        }

        public Color InitialColor
        {
            get { return Initial; }
        }

        /// <summary>
        /// Index of the clickable area, and of the foreground, among an item's children.
        /// </summary>
        public int _clickableAreaIndex { get; private set; }

        public int _foregroundIndex { get; private set; }

        public List<int> _currentFalling { get; private set; }

        public List<int> _notFalling { get; private set; }

        public Point MaxCoordinates { get; set; }

        public Point MinCoordinates { get; set; }

        /// <summary>
        /// Added to every item's drop position.
        /// </summary>
        public int XOffset { get; set; }

        public int YOffset { get; set; }

        public List<ISprite> FallingItems { get; private set; }

        public int NumOfEach { get; set; }

        public int CorrectClicks { get; set; }

        public int IncorrectClicks { get; set; }

        public List<string> CorrectNames { get; set; }

        public int TargetAmount { get; set; }

        public int FallingSpeed { get; set; }

        /// <summary>
        /// Whether a correctly clicked item fades out as it falls on.
        /// </summary>
        public bool CorrectAnswersFade { get; set; }

        #endregion

        /// <summary>
        /// Builds numOfEach items for every foreground name, each over a background animation
        /// taken in turn from backgroundMediaNames. foregroundActualNames, when given, name the
        /// items in place of the media names; xPositions, when given, are the only x positions
        /// items drop from; width and height, when not 0, size the backgrounds.
        /// </summary>
        public WaitEvent[] Initialize(IMediaSet mediaSet,
                                      List<string> backgroundMediaNames,
                                      List<string> foregroundMediaNames,
                                      Point minCoordinates,
                                      Point maxCoordinates,
                                      bool clickableArea = false,
                                      int dropSpeed = 2500,
                                      int targetAmount = 20,
                                      int numOfEach = 1,
                                      int timeBetweenItems = 1000,
                                      List<string> correctNames = null,
                                      int height = 0,
                                      int width = 0,
                                      int xOffset = 0,
                                      int yOffset = 0,
                                      List<string> foregroundActualNames = null,
                                      int maxItemsBetweenCorrects = 5,
                                      List<int> xPositions = null)
        {
            MinCoordinates = minCoordinates;
            MaxCoordinates = maxCoordinates;
            FallingSpeed = dropSpeed;
            TargetAmount = targetAmount;
            NumOfEach = numOfEach;
            CorrectNames = correctNames ?? new List<string>();
            XOffset = xOffset;
            YOffset = yOffset;
            _maxItemsBetweenCorrects = maxItemsBetweenCorrects;
            _xPositions = xPositions;

            _container = _rectangleFactory.Create();
            _container.SetColor(Colors.Transparent);

            var waitEvents = new List<WaitEvent>();
            for (int i = 0; i < foregroundMediaNames.Count; i++)
            {
                var name = foregroundActualNames != null && i < foregroundActualNames.Count && foregroundActualNames[i] != null
                    ? foregroundActualNames[i]
                    : foregroundMediaNames[i];

                for (int n = 0; n < numOfEach; n++)
                {
                    var item = _animationFactory.Create(mediaSet, backgroundMediaNames[FallingItems.Count % backgroundMediaNames.Count], _container);
                    item.Vars["name"] = name;
                    item.Visible = false;
                    // An item waits where a landed one lies, below the area, until it drops.
                    item.Location = new Point(MinCoordinates.X + XOffset, MaxCoordinates.Y + YOffset);
                    item.SetColor(Initial);
                    if (width != 0 && height != 0)
                    {
                        item.Resize(width, height);
                    }
                    waitEvents.Add(item.Download());

                    var itemIndex = FallingItems.Count;
                    IRectangleSprite area = null;
                    if (clickableArea)
                    {
                        area = _rectangleFactory.Create(item);
                        area.SetColor(Colors.Transparent);
                        area.Enable();
                        area.Pressed += (sender, args) => ItemClicked(itemIndex);
                    }
                    else
                    {
                        item.Enable();
                        item.Pressed += (sender, args) => ItemClicked(itemIndex);
                    }

                    var foreground = CreateForeground(mediaSet, foregroundMediaNames[i], item);
                    if (foreground is IDownloadable && !(foreground is IText))
                    {
                        waitEvents.Add(((IDownloadable)foreground).Download());
                    }

                    if (itemIndex == 0)
                    {
                        _clickableAreaIndex = area != null ? item.Children.IndexOf(area) : -1;
                        _foregroundIndex = item.Children.IndexOf(foreground);
                    }

                    FallingItems.Add(item);
                    _clickableAreas.Add(area);
                    _foregrounds.Add(foreground);
                    _clicked.Add(false);
                    _notFalling.Add(itemIndex);
                }
            }

            _dropTimer = _timerFactory.Create(timeBetweenItems, (sender, args) => DropNextItem(), true);
            return waitEvents.ToArray();
        }

        /// <summary>
        /// Drops the first item now and the next ones on the timer.
        /// </summary>
        public void StartFall()
        {
            DropNextItem();
            _dropTimer.Start();
        }

        public void ChangeParentTo(ISprite parentSprite)
        {
            _container.ChangeParentTo(parentSprite);
        }

        /// <summary>
        /// Sizes and places every item's clickable area (relative to the item); with useColor false
        /// the area is not drawn.
        /// </summary>
        public void SetClickableArea(int width, int height, Point position, Color rectColor, bool useColor = false)
        {
            foreach (var area in _clickableAreas.Where(a => a != null))
            {
                area.Width = width;
                area.Height = height;
                area.Location = position;
                area.SetColor(useColor ? rectColor : Colors.Transparent);
            }
        }

        /// <summary>
        /// The area (relative to the item) the foregrounds are fitted into.
        /// </summary>
        public void SetForegroundAreaContainer(int width, int height, Point pos)
        {
            _foregroundArea = new Rect(pos.X, pos.Y, width, height);
            foreach (var foreground in _foregrounds)
            {
                if (foreground is IText)
                {
                    foreground.Width = width;
                    foreground.Height = height;
                }
                else
                {
                    foreground.Resize(width, height, true);
                }
                foreground.Location = pos;
            }
        }

        public void SetFontSize(int size)
        {
            foreach (var text in _foregrounds.OfType<IText>())
            {
                text.FontSize = size;
            }
        }

        /// <summary>
        /// Centres the text foregrounds in the foreground area.
        /// </summary>
        public void CenterTextOnRectangle()
        {
            foreach (var text in _foregrounds.OfType<IText>())
            {
                text.Width = _foregroundArea.Width;
                text.TextAlignment = TextAlignment.Center;
                text.Location = new Point(_foregroundArea.X, _foregroundArea.Y + (_foregroundArea.Height - text.GetHeight()) / 2);
            }
        }

        public void SetForegroundPosition(Point pos)
        {
            foreach (var foreground in _foregrounds)
            {
                foreground.Location = pos;
            }
        }

        /// <summary>
        /// Stops the drops and fades every item out over speed milliseconds.
        /// </summary>
        public void FadeOut(int speed = 1000)
        {
            _dropTimer.Stop();
            foreach (var item in FallingItems)
            {
                item.FadeOut(speed);
                foreach (var child in item.Children)
                {
                    child.FadeOut(speed);
                }
            }
        }

        public void Dispose()
        {
            if (_dropTimer != null)
            {
                _dropTimer.Dispose();
            }
            foreach (var item in FallingItems)
            {
                item.MoveCompleted -= OnItemLanded;
                item.Dispose();
            }
            if (_container != null)
            {
                _container.Dispose();
            }
        }

        private ISprite CreateForeground(IMediaSet mediaSet, string mediaName, ISprite parent)
        {
            if (_graphicFactory != null)
            {
                return _graphicFactory.Create(mediaSet, mediaName, parent);
            }
            if (_textFactory != null)
            {
                return _textFactory.Create(mediaName, parent);
            }
            return _animationFactory.Create(mediaSet, mediaName, parent);
        }

        /// <summary>
        /// Picks a waiting item at random, a correct one once maxItemsBetweenCorrects others have
        /// dropped in a row, and drops it from above the area to its bottom.
        /// </summary>
        private void DropNextItem()
        {
            if (_notFalling.Count == 0)
            {
                return;
            }

            var candidates = _notFalling;
            if (_itemsSinceCorrect >= _maxItemsBetweenCorrects)
            {
                var correct = _notFalling.Where(IsCorrect).ToList();
                if (correct.Count > 0)
                {
                    candidates = correct;
                }
            }

            var index = candidates[_randomFactory.Next(candidates.Count)];
            _itemsSinceCorrect = IsCorrect(index) ? 0 : _itemsSinceCorrect + 1;
            _notFalling.Remove(index);
            _currentFalling.Add(index);

            var item = FallingItems[index];
            double x;
            if (_xPositions != null && _xPositions.Count > 0)
            {
                x = _xPositions[_randomFactory.Next(_xPositions.Count)];
            }
            else
            {
                x = _randomFactory.Next((int)MinCoordinates.X, (int)System.Math.Max(MinCoordinates.X, MaxCoordinates.X - item.Width));
            }

            item.Location = new Point(x + XOffset, MinCoordinates.Y - item.Height + YOffset);
            item.Visible = true;
            item.MoveCompleted += OnItemLanded;
            item.MoveTo(new Point(x + XOffset, MaxCoordinates.Y + YOffset), FallingSpeed);
        }

        /// <summary>
        /// A landed item is hidden and made ready to drop again.
        /// </summary>
        private void OnItemLanded(object sender, System.EventArgs args)
        {
            var item = (IAnimation)sender;
            var index = FallingItems.IndexOf(item);
            item.MoveCompleted -= OnItemLanded;
            item.Visible = false;
            item.StopFading();
            item.Opacity = 1;
            item.SetColor(Initial);
            item.Rewind();
            item.PlayHasBeenCalled = false;
            foreach (var child in item.Children)
            {
                child.StopFading();
                child.Opacity = 1;
            }
            _clicked[index] = false;
            _currentFalling.Remove(index);
            _notFalling.Add(index);
        }

        private bool IsCorrect(int index)
        {
            return CorrectNames.Contains(FallingItems[index].Vars["name"].ToString());
        }

        private void ItemClicked(int index)
        {
            if (_clicked[index] || !_currentFalling.Contains(index))
            {
                return;
            }
            _clicked[index] = true;

            var item = (IAnimation)FallingItems[index];
            var name = item.Vars["name"].ToString();
            if (IsCorrect(index))
            {
                CorrectClicks++;
                item.Play();
                if (CorrectAnswersFade)
                {
                    item.FadeOut(FallingSpeed / 2f);
                    foreach (var child in item.Children)
                    {
                        child.FadeOut(FallingSpeed / 2f);
                    }
                }
                OnCorrectAnswerClicked.RaiseEvent(this, new FallingItemsEventArgs(name));
                if (CorrectClicks == TargetAmount)
                {
                    _dropTimer.Stop();
                    OnCompleted.RaiseEvent(this, new FallingItemsEventArgs(name));
                }
            }
            else
            {
                IncorrectClicks++;
                item.SetColor(Dimmed);
                OnIncorrectAnswerClicked.RaiseEvent(this, new FallingItemsEventArgs(name));
            }
        }
    }
}
