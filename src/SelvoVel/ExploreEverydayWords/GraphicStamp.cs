/*
 * Wraps a graphic and its audio as a draggable stamp that starts as a small icon and can be
 * dropped into a scene. ConvertToIcon shrinks the graphic and records its home location and scale.
 * EnableDragging then hooks press handlers: moving rescales the graphic by its horizontal
 * position, and releasing either marks it placed and raises the placed event or slides it home.
 * Presses take a fresh z-index from the shared group counter so the touched stamp draws on top.
 */
using System;

using QuaviTix;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.ExploreEverydayWords
{
	public class GraphicStamp : IDisposable
	{
		private readonly IGraphic _graphic;
		private readonly GraphicGroupZIndex _graphicGroupZIndex;
		/// <summary>
		/// Base added to the group counter's value, so stamps stack from 40 upward.
		/// </summary>
		private const int StartingZIndex = 40;
		private Point _iconLocation;
		private double _originalScale;
		private static readonly TintEffect HighlightEffect = new TintEffect { TintColor = new Color(179, 179, 255) };
		private EventHandler<GraphicStampEventArgs> _graphicStampPressBegan;
		private EventHandler _graphicStampPlacedInScene; 

		public IAudio IAudio { get; private set; }

		public bool IsIcon { get; private set; }
		public bool IsPlacedInScene { get; private set; }

		public Rect Rectangle
		{
			get { return _graphic.ScreenRect; }
		}

		public bool IsFlashing
		{
			get { return _graphic.IsFlashing; }
		}

		public event EventHandler<GraphicStampEventArgs> GraphicStampPressBegan
		{
			add
			{
				_graphicStampPressBegan += value;
			}
			remove
			{
				_graphicStampPressBegan -= value;
			}
		}

		public event EventHandler GraphicStampPlacedInScene
		{
			add
			{
				_graphicStampPlacedInScene += value;
			}
			remove
			{
				_graphicStampPlacedInScene -= value;
			}
		}

		public GraphicStamp(IGraphic graphic, IAudio audio, GraphicGroupZIndex graphicGroupZIndex)
		{
			_graphic = graphic;
			IAudio = audio;
			_graphicGroupZIndex = graphicGroupZIndex;
			_graphic.PressBegan += GraphicOnPressBegan;
		}

		private void GraphicOnPressBegan(object sender, PressEventArgs pressEventArgs)
		{
			// This handler is attached in the constructor, so before placement every press brings
			// the stamp to the front even while dragging is off.
			if (!IsPlacedInScene)
			{
				_graphic.ZIndex = StartingZIndex + _graphicGroupZIndex.Next();
			}
		}

		public void ConvertToIcon(Point location)
		{
			_graphic.Resize(100, 80, true, true, false);
			_graphic.ZIndex = StartingZIndex + _graphicGroupZIndex.Next();
			// Icon-to-natural width ratio, the smallest scale used while dragging; for example,
			// 100 wide from a natural 400 gives 0.25.
			_originalScale = _graphic.Width / _graphic.NaturalWidth;
			_graphic.RegPoint = new Point(_graphic.Width / 2, _graphic.Height / 2);
			_graphic.Location = _iconLocation = location;
			_graphic.Visible = true;
			_graphic.HighlightEffect = HighlightEffect;
			IsIcon = true;
		}

		public void EnableDragging()
		{
			_graphic.Dragging.IsEnabled = true;
			// Removing before adding keeps repeated calls from attaching each handler twice.
			_graphic.PressBegan -= OnPressBegan;
			_graphic.PressEnded -= OnPressEnded;
			_graphic.PressMoved -= OnPressMoved;
			_graphic.PressBegan += OnPressBegan;
			_graphic.PressEnded += OnPressEnded;
			_graphic.PressMoved += OnPressMoved;
			_graphic.Enable();
		}

		public void DisableDragging()
		{
			_graphic.Dragging.IsEnabled = false;
		}

		private void OnPressMoved(object sender, PressEventArgs args)
		{
			UpdateScale(args.Point);

		}
		private void UpdateScale(Point point)
		{
			// Scale grows linearly from the icon scale at X 75 to full size at X 150; with scale
			// 0.25, X 112.5 gives 0.5 * 0.75 + 0.25 = 0.625.
			if (point.X < 75)
				_graphic.Resize(_originalScale, true);
			else if (point.X > 150)
				_graphic.Resize(1, true);
			else
				_graphic.Resize((point.X - 75)/(75)*(1 - _originalScale) + _originalScale,
					true);
		}
		private void OnPressEnded(object sender, PressEventArgs args)
		{
			// The registration point is the centre, so the left edge of the drop area is shifted
			// by half the width to keep the whole graphic right of X 120.
			double xvalue = 120 + _graphic.Width/2;
			if (_graphic.Location.IsXBetween(xvalue, 800)
				&& _graphic.Location.IsYBetween(0, 600))
			{
				IsPlacedInScene = true;
				IsIcon = false;
				StopFlashing();
				_graphicStampPlacedInScene.RaiseEvent(this, EventArgs.Empty);
			}
			else
			{
				MoveBackToOriginalLocation();
			}
		}

		public void MoveBackToOriginalLocation()
		{
			// Applies the same X-based scale rule to the home point before sliding back there.
			UpdateScale(_iconLocation);
			_graphic.SlideTo(_iconLocation, 1000, 0);
		}

		private void OnPressBegan(object sender, PressEventArgs e)
		{
			_graphic.ZIndex = StartingZIndex + _graphicGroupZIndex.Next();
			// Passes the stamp's audio so listeners can play it.
			_graphicStampPressBegan.RaiseEvent(this, new GraphicStampEventArgs(IAudio));
		}

		public void StopFlashing()
		{
			_graphic.StopFlashing();
		}

		public void StartFlashing()
		{
			_graphic.StartFlashing();
		}

		public void Reset()
		{
			// Leaves dragging, visibility and handlers as they are; only the position and flags
			// change.
			_graphic.Location = SpriteConstants.OffscreenLocation;
			IsPlacedInScene = false;
			IsIcon = false;
		}

		public void Disable()
		{
			_graphic.Disable();
		}

		public void Enable()
		{
			_graphic.Enable();
		}

		public void Dispose()
		{
			if (_graphic != null)
			{
				_graphic.PressBegan -= OnPressBegan;
				_graphic.PressEnded -= OnPressEnded;
				_graphic.PressMoved -= OnPressMoved;
				_graphic.Dispose();
			}

			if (IAudio != null)
			{
				IAudio.Dispose();
			}
		}
	}


	/// <summary>
	/// Carries the audio of the stamp that was pressed.
	/// </summary>
	public class GraphicStampEventArgs : EventArgs
	{
		public IAudio PlayBackAudio { get; set; }

		public GraphicStampEventArgs(IAudio playbackAudio)
		{
			PlayBackAudio = playbackAudio;
		}
	}
}
