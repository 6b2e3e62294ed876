using QuaviTix;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace SelvoVel.Velosilabas
{
	/// <summary>
	/// A syllable picture that flies from one lane's start point to the same lane's end point; the
	/// background graphic carries the motion and the optional text layer is kept in step with it.
	/// </summary>
	public class MovingBird
	{
		private readonly Point[] _startingPoints;
		private readonly Point[] _endingPoints;
		private double _xForegroundOffset;
		private double _xOffset;
		private double _yForegroundOffset;
		private double _yOffset;
		private float _opacity;
		public bool IsCorrect;
		private IText _foregroundImage;
		private int _speed;
		private int _index;
		public IGraphic BackgroundImage;

		public MovingBird(IGraphic background, Point[] startPoints, Point[] endPoints, double yOffset = 0, double xOffset = 0)
		{
			BackgroundImage = background;
			_startingPoints = startPoints;
			_endingPoints = endPoints;
			_yOffset = yOffset;
			_xOffset = xOffset;
		}

		public float Opacity
		{
			get { return _opacity; }
			set
			{
				_opacity = value;
				BackgroundImage.Opacity = _opacity;
				// Keeps the text layer's opacity equal to the background's so both layers fade as
				// one.
				if (_foregroundImage != null) _foregroundImage.Opacity = Opacity;
			}
		}

		public void SetSpeed(int gameSpeed)
		{
			_speed = gameSpeed;
		}
		
		public int GetStartPointIndex()
		{
			return _index;
		}

		public void FadeTo(float milliseconds, float opacity)
		{
			if (_foregroundImage != null) _foregroundImage.FadeTo(milliseconds, opacity, 0);
			BackgroundImage.FadeTo(milliseconds, opacity, 0);
		}

		public void Visible(bool v = true)
		{
			if (_foregroundImage != null) _foregroundImage.Visible = v;
			BackgroundImage.Visible = v;
		}

		public void Location(Point p)
		{
			if (_foregroundImage != null) _foregroundImage.Location = p;
			BackgroundImage.Location = p;
		}

		public void Gray()
		{
			BackgroundImage.Gray();
		}

		public void Disable()
		{
			if (_foregroundImage != null) _foregroundImage.Disable();
			BackgroundImage.Disable();
		}

		public void Dispose()
		{
			if (_foregroundImage != null) _foregroundImage.Dispose();
			BackgroundImage.Dispose();
		}
		
		public void StartMoving(int prevIndex)
		{
			// The returned index after this call is the lane the next bird should use, not the
			// lane this bird took.
			_index = prevIndex;
			Visible();
			if (_foregroundImage != null) _foregroundImage.Ungray();
			BackgroundImage.Ungray();
			var startPoint = _startingPoints[_index];
			var endPoint = _endingPoints[_index];
			// Lanes advance by two so consecutive birds skip a lane; at the end it jumps to the
			// other parity. With three lanes starting at 0 the order is 0, 2, 1, 0, 2, 1.
			if (_index + 2 < _startingPoints.Length)
			{
				_index += 2;
			}
			else
			{
				_index = (_index % 2 == 0) ? 1 : 0;
			}
			
			BackgroundImage.Location = startPoint;
			BackgroundImage.Enable();
			if (_foregroundImage != null)
			{
				// The text layer is placed at its offset rather than at the start point, so it is
				// positioned relative to the background, not absolutely.
				_foregroundImage.Location = new Point(_xForegroundOffset, _yForegroundOffset);
				_foregroundImage.Enable();
			}
			BackgroundImage.MoveTo(endPoint, _speed);
		}

		public void StopMoving()
		{
			if (_foregroundImage != null) _foregroundImage.StopMovement();
			BackgroundImage.StopMovement();
		}

		/// <summary>
		/// Puts the syllable's text on the picture, at the offsets given at construction, as a
		/// child of the picture so that it flies with it. The bird is correct when its syllable is
		/// the target; a press on the text then hides the bird, and a wrong one grays it.
		/// </summary>
		public void SetForegroundText(IText text, string targetWord)
		{
			_foregroundImage = text;
			_xForegroundOffset = _xOffset;
			_yForegroundOffset = _yOffset;
			BackgroundImage.AddChild(_foregroundImage);
			_foregroundImage.Location = new Point(_xForegroundOffset, _yForegroundOffset);
			IsCorrect = text.GetText() == targetWord;
			if (IsCorrect)
			{
				_foregroundImage.Pressed += CorrectOnPressed;
			}
			else
			{
				_foregroundImage.Pressed += WrongOnPressed;
			}
			Opacity = 1;
			Visible(false);
		}

		/// <summary>
		/// Takes the bird off the screen between two stages: it stops, hides and lets go of its
		/// text, which the next stage gives it anew.
		/// </summary>
		public void Reset()
		{
			StopMoving();
			Visible(false);
			if (_foregroundImage != null)
			{
				_foregroundImage.Pressed -= CorrectOnPressed;
				_foregroundImage.Pressed -= WrongOnPressed;
			}
			IsCorrect = false;
		}

		private void CorrectOnPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
		{
			Disable();
			Visible(false);

		}
		
		private void WrongOnPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
		{
			Disable();
			Gray();
		}
	}
}
