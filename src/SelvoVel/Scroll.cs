using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex;

namespace SelvoVel
{
    public class Scroll : IDisposable
    {
        private Activity _activity;
		
		private Sprites.Sprite _container;      // Our container sprite
		private Sprites.Sprite _view;

		private int _panelY0;				// The resting Y location of the choices

		private int _arrowMovement;			// The number of pixels to move with each up/down arrow press
		private int _panelView;				// The scroll panel area

		private int _scrollX;				// The location of the scroll bar (x,y is its top left coordinate)
		private int _scrollY;
		private int _scrollHeight;

		private int _upArrowY;				// The location of the up arrow (x coordinate is the same as _scrollX)
		private int _downArrowY;			// The location of the down arrow (x coordinate is the same as _scrollX)

		private int _scrollHandleMinHeight;	// The minimum height of the handle
		private int _scrollHandleX;			// The handle's location (same X as _scrollX)
		private int _scrollHandleMinY;		// Handle top destination
		private int _scrollHandleMaxY;		// Handle bottom destination
		private int _scrollHandleHeight;	// Height of the handle
		private int _scrollMaxHeight;		// Height of the handle track

		private int _viewHeight;            // Height of the view

		private string _menuAbreviation;	// Used for key names in the SessionVariables dictionary

		private int _topButtonXOffset;
		private int _bottomButtonXOffset;

		private IGraphic _sScroll;			// The scroll bar sprite
		private IButtonSprite _sUpArrow;	// The top arrow on the scroll bar
		private IButtonSprite _sDownArrow;	// The bottom arrow on the scroll bar

		private IRectangleSprite _sHandle;		// The container sprite for the entire handle
		private IGraphic _sHandleTop;			// The top of the handle
		private IGraphic _sHandleScalableTop;	// The part that stretches to fit the handle height
		private IGraphic _sHandleMiddle;		// The middle of the handle (moves to align with the bottom of the handle)
		private IGraphic _sHandleMiddleHi;		// The highlighted middle of the handle
		private IGraphic _sHandleScalableBottom;// The part that stretches to fit the handle height
		private IGraphic _sHandleBottom;		// The bottom of the handle

		private bool _isOneTimeInitializationDone;

		private Arrow? _arrowDown;				// If not null, this arrow button is currently down
		private Arrow? _arrowInside;			// If not null, the mouse is currently inside this arrow button

		private IActivityTimer _arrowTimer;		// Repeating timer for the up/down buttons

		private IFactory _factory;
		
		
		public Scroll(
			Activity activity,
			Sprites.Sprite container,
			int arrowMovement,
			int panelView,
			int scrollX,
			int scrollY,
			int scrollHeight,
			int upArrowY,
			int downArrowY,
			int scrollHandleX,
			int scrollHandleMinY,
			int scrollHandleMaxY,
			int scrollHandleMinHeight,
			string menuAbreviation,
			int topButtonXOffset = 0,
			int bottomButtonXOffset = 0)
		{
			_activity = activity;

			_container = container;

			_arrowMovement = arrowMovement;
			_panelView = panelView;

			_scrollX = scrollX;
			_scrollY = scrollY;
			_scrollHeight = scrollHeight;

			_upArrowY = upArrowY;
			_downArrowY = downArrowY;

			_scrollHandleX = scrollHandleX;
			_scrollHandleMinY = scrollHandleMinY;
			_scrollHandleMaxY = scrollHandleMaxY;
			_scrollHandleMinHeight = scrollHandleMinHeight;
			_scrollMaxHeight = _scrollHandleMaxY - _scrollHandleMinY;

			_menuAbreviation = menuAbreviation;

			_topButtonXOffset = topButtonXOffset;
			_bottomButtonXOffset = bottomButtonXOffset;

			_factory = activity.Factory;

			// Tracks shorter than 200 pixels use the short scroll bar art.
			if(_scrollHeight < 200)
			{
				_sScroll = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollBarShort", _container, false);
			}
			else
			{
				_sScroll = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollBar", _container, false);
			}
			_sUpArrow = _factory.ButtonFactory.Create(activity.MediaSet, "ScrollBarUpArrow", "ScrollBarUpArrowHi", null, _sScroll);
			_sDownArrow = _factory.ButtonFactory.Create(activity.MediaSet, "ScrollBarDownArrow", "ScrollBarDownArrowHi", null, _sScroll);

			_sHandle = _factory.RectangleFactory.Create(_sScroll);
			_sHandleTop = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollButtonTopPiece", _sHandle, false);
			_sHandleScalableTop = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollButtonScalablePiece", _sHandle, false);
			_sHandleMiddle = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollButtonMiddlePiece", _sHandle, false);
			_sHandleMiddleHi = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollButtonMiddlePieceHi", _sHandle, false);
			_sHandleScalableBottom = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollButtonScalablePiece", _sHandle, false);
			_sHandleBottom = _factory.GraphicFactory.Create(activity.MediaSet, "ScrollButtonBottomPiece", _sHandle, false);

			_sScroll.Location = SpriteConstants.OffscreenLocation;

			_isOneTimeInitializationDone = false;

			_arrowDown = null;
			_arrowInside = null;
		}

		public bool IsVisible { get { return _sScroll.Visible; } }
        
        public WaitEvent[] Download()
        {
            return new[] {
                _sScroll.Download(), _sHandleTop.Download(), _sHandleScalableTop.Download(), _sHandleMiddle.Download(),
                _sHandleMiddleHi.Download(), _sHandleScalableBottom.Download(), _sHandleBottom.Download(), _sUpArrow.Download(), _sDownArrow.Download()
            };
        }

		private void DoOneTimeInitialization()
		{
			_sScroll.Height = _scrollHeight;
			_sScroll.Location = new Point(_scrollX, _scrollY);

			_sUpArrow.Location = new Point(_topButtonXOffset, _upArrowY);
			_sUpArrow.Enable();
			_sUpArrow.Pressed += UpArrow_MouseLeftButtonDown;

			_sDownArrow.Location = new Point(_bottomButtonXOffset, _downArrowY);
			_sDownArrow.Enable();
			_sDownArrow.Pressed += DownArrow_MouseLeftButtonDown;
			
			_sHandle.Dragging.IsEnabled = true;
			_sHandle.PressMoved += MouseMove;
			_sHandle.Enable();

			_isOneTimeInitializationDone = true;
		}

		void UpArrow_MouseLeftButtonDown(object sender, PressEventArgs pressEventArgs)
		{
			ArrowButtonDown(Arrow.UP);
		}

		void DownArrow_MouseLeftButtonDown(object sender, PressEventArgs pressEventArgs)
		{
			ArrowButtonDown(Arrow.DOWN);
		}

		private void ArrowButtonDown(Arrow arrow)
		{
			_arrowDown = arrow;

			// Up moves the view toward larger Y. One step happens at once; the timer repeats it
			// while the arrow is held.
			SlideScroll(_arrowDown == Arrow.UP ? 1 : -1);

			if (_arrowTimer != null)
			{
				_arrowTimer.Stop();
			}
			_arrowTimer = _activity.InitializeActivityTimer(500, ButtonDownTimerHandler, true);
			_arrowTimer.Start();
		}

		void ButtonDownTimerHandler(object sender, ActivityTimerEventArgs e)
		{
			if (_arrowTimer != null)
			{
				// After the first 500 ms tick, repeats come every 50 ms.
				_arrowTimer.Interval = 50;
			}

			// Only scroll while the pointer is over the same arrow that was pressed.
			if (_arrowDown == _arrowInside)
			{
				SlideScroll(_arrowDown == Arrow.UP ? 1 : -1);
			}
		}

		private void SlideScroll(double lines)
		{
			if (_view == null)
			{
				return;
			}

			double newViewY = _view.Y + lines * _arrowMovement;

			// Keep the view between its lowest position, where its bottom meets the panel's
			// bottom, and its resting Y. When the view is shorter than the panel, the second check
			// wins and the view stays at rest.
			double panelMaxMove = _panelY0 + _panelView - _viewHeight;
			if (newViewY < panelMaxMove)
			{
				newViewY = panelMaxMove;
			}
			if (newViewY > _panelY0)
			{
				newViewY = _panelY0;
			}

			// Maps the view offset to a fraction from 0 to 1; both terms are zero or negative
			// while the view is taller than the panel. For example, with _panelY0 100, _panelView
			// 300 and _viewHeight 900, the view's Y can range from -500 to 100. A view Y of -200
			// then gives -300 / -600 = 0.5, and with handle limits 20 and 220 and a 67 pixel
			// handle, the handle lands at 0.5 * 133 + 20 = 86.
			double percentScrolled = (newViewY - _panelY0) / (_panelView - _viewHeight);
			int newHandleY = (int)(percentScrolled * (_scrollHandleMaxY - _scrollHandleMinY - _scrollHandleHeight) + _scrollHandleMinY);

			_view.Y = newViewY;
			_sHandle.Y = newHandleY;
			// Stores the handle Y, not the view Y, under this menu's key.
			_activity.SessionVariables[_menuAbreviation + "_scrollY"] = _sHandle.Y;
		}

		public void
			MouseMove(Object sender, PressEventArgs pressEventArgs)
		{
			// Dragging has already moved the handle, so the view is derived from its new Y.
			SetHandleY(_sHandle.Y);
		}

		public void MouseScroll(int delta)
		{
			if (_sScroll.Visible && _view != null)
			{
				// A wheel delta of 120 moves half an arrow step; positive deltas move the view
				// down, as the up arrow does.
				SlideScroll(delta / 240.0);
			}
		}

		public void SetHandleY(double newHandleY)
		{
			_sHandle.Y = newHandleY;

			// Inverse of the mapping in SlideScroll, from handle Y back to view Y. Nothing is
			// clamped here, and _view is used unchecked, so Show must have run first.
			double percentScrolled = (newHandleY - _scrollHandleMinY) / (_scrollHandleMaxY - _scrollHandleMinY - _scrollHandleHeight);
			double viewY = percentScrolled * (_panelView - _viewHeight) + _panelY0;

			_view.Y = viewY;
			_activity.SessionVariables[_menuAbreviation + "_scrollY"] = _sHandle.Y;
		}

		public void Show(Sprites.Sprite view, int viewHeight)
		{
			// Handlers are attached once, so repeated Show calls don't subscribe them twice.
			if (!_isOneTimeInitializationDone)
			{
				DoOneTimeInitialization();
			}

			_view = view;
			// The view's current Y becomes its resting position, so Show must be called while the
			// view is unscrolled.
			_panelY0 = (int)_view.Y;
			// The view counts as one arrow step taller than given, adding that much scroll room
			// past its end.
			_viewHeight = viewHeight + _arrowMovement;

			_sScroll.Visible = true;
			_sHandle.Location = new Point(_scrollHandleX, _scrollHandleMinY);
			_sHandle.Width = _sHandleMiddle.Width;

			Update();
		}

		private void Update()
		{
			// Handle length is the visible share of the view applied to the track. For example,
			// panel 300, view 900 and track 200 give 66.67, which rounds to 67 and is then raised
			// to the minimum if smaller.
			_scrollHandleHeight = (int)Math.Round(_panelView * _scrollMaxHeight / Convert.ToDouble(_viewHeight));
			if (_scrollHandleHeight < _scrollHandleMinHeight)
			{
				_scrollHandleHeight = _scrollHandleMinHeight;
			}

			// Length beyond the minimum is split between the two scalable pieces so the middle
			// grip stays centred; a 67 pixel handle with a 31 pixel minimum gives 18 for each
			// piece.
			int middleHandleY = (int)Math.Round((_scrollHandleHeight - _scrollHandleMinHeight) / 2.0);

			// Set up our handle sprite
			_sHandleTop.Location = new Point(0, 0);
			_sHandleScalableTop.Location = new Point(0, _sHandleTop.Location.Y + (int)_sHandleTop.Height);
			_sHandleScalableTop.Height = middleHandleY;
			_sHandleMiddle.Location = new Point(0, _sHandleScalableTop.Location.Y + middleHandleY);
			_sHandleMiddle.Visible = true;
			_sHandleMiddleHi.Location = _sHandleMiddle.Location;
			_sHandleMiddleHi.Visible = false;
			_sHandleScalableBottom.Location = new Point(0, _sHandleMiddle.Location.Y + (int)_sHandleMiddle.Height);
			_sHandleScalableBottom.Height = middleHandleY;
			_sHandleBottom.Location = new Point(0, _sHandleScalableBottom.Location.Y + middleHandleY);
			_sHandle.Height = _sHandleBottom.Y + (int)_sHandleBottom.Height;
			// Zero width pins dragging to one X; the vertical range is the handle's full travel,
			// the same span SlideScroll maps onto.
			_sHandle.Dragging.Rect = new Rect(_scrollHandleX, _scrollHandleMinY, 0, _scrollMaxHeight - _scrollHandleHeight);

			// Re-clamp the view and reposition the handle for the new sizes.
			SlideScroll(0);
		}

		public void Hide()
		{
			_sScroll.Visible = false;
		}

		public void SetPanelView(int panelView)
		{
			_panelView = panelView;

			Update();
		}

		#region IDisposable implementation

		~Scroll()
		{
			Dispose(false);
		}
		
		private bool _disposed;

		protected virtual void Dispose(bool disposing)
		{
			if( _disposed == false )
			{
				if (disposing)
				{
					if (_arrowTimer != null)
					{
						_arrowTimer.Stop();
						_arrowTimer = null;
					}
					_container = null;
					_view = null;

					_sScroll.Dispose();
					_sScroll = null;

					_sUpArrow = null;
					_sDownArrow = null;

					_sHandle = null;
					_sHandleTop = null;
					_sHandleScalableTop = null;
					_sHandleMiddle = null;
					_sHandleMiddleHi = null;
					_sHandleScalableBottom = null;
					_sHandleBottom = null;
				}
				
				_disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
    }
}
