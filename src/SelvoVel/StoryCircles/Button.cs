/*
 * A draggable button graphic with a centered, word-wrapped text label and a sound. The graphic's
 * four press events are re-raised with the Button as sender, so listeners receive this object
 * rather than the raw graphic. The flags for gray, in-diagram, times wrong and correct region are
 * state kept for the caller and are not read here. The expected order is construct, Download, then
 * Show, which needs the graphic's size to lay out the text, then resize, gray or flash as needed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.StoryCircles
{
	public class Button
	{
		private const int ButtonZindex = 20;
		private const int ButtonTextZindex = 22;
		private const int TextPadding = 20;

		private readonly Point _location;
		private readonly StoryCirclesButtonData _data;
		private readonly int _buttonIndex;

		private readonly IGraphic _button;
		private readonly IText _text;

		public Point StartLocation
		{
			get { return _location; }
		}

		private bool _isGray;
		private IAudio _buttonAudio;

		public IAudio ButtonAudio
		{
			get { return _buttonAudio; }
			private set { _buttonAudio = value; }
		}

		private EventHandler<PressEventArgs> _buttonPressBegan;

		public event EventHandler<PressEventArgs> ButtonPressBegan
		{
			add { _buttonPressBegan += value; }
			remove { _buttonPressBegan -= value; }
		}

		private EventHandler<PressEventArgs> _buttonPressMoved;

		public event EventHandler<PressEventArgs> ButtonPressMoved
		{
			add { _buttonPressMoved += value; }
			remove { _buttonPressMoved -= value; }
		}

		private EventHandler<PressEventArgs> _buttonPressEnded;

		public event EventHandler<PressEventArgs> ButtonPressEnded
		{
			add { _buttonPressEnded += value; }
			remove { _buttonPressEnded -= value; }
		}

		private EventHandler<PressEventArgs> _buttonPressed;

		public event EventHandler<PressEventArgs> ButtonPressed
		{
			add { _buttonPressed += value; }
			remove { _buttonPressed -= value; }
		}

		public IGraphic ButtonGraphic
		{
			get { return _button; }
		}

		public bool IsGray
		{
			get { return _isGray; }
			set { _isGray = value; }
		}

        private bool isInDiagram;
        public bool IsInDiagram { 
        	get { return isInDiagram; }
        	set { isInDiagram = value; }
        } 

        private int timesWrong;
        public int TimesWrong { 
        	get { return timesWrong; }
		    set { timesWrong = value; }
        }

		public Point Location
		{
			get { return _button.Location; }
			set { _button.Location = value;}
		}
			

		private RegionLocation correctRegion;
		public RegionLocation CorrectRegion
		{
            get { return correctRegion; }
            set { correctRegion = value; }
		}

		public IGraphic IGraphic
		{
			get { return _button; }
		}
		public Button(IMediaSet mediaSet, IGraphicFactory graphicFactory, IAudioFactory audioFactory, ITextFactory textFactory,
			StoryCirclesButtonData data, int index)
		{
			_data = data;
			// One-based: index 0 gives the audio name "button1".
			_buttonIndex = index + 1;
			TimesWrong = 0;

			ButtonAudio = audioFactory.Create(mediaSet, "button" + _buttonIndex, AudioType.Sound);
			// The graphic name comes from the first single digit in ButtonGraphic, not from the
			// index: "btn3" gives "button3" and "btn12" gives "button1". With no digit,
			// int.Parse("") throws FormatException.
			_button = graphicFactory.Create(mediaSet, "button" + int.Parse(Regex.Match(_data.ButtonGraphic, @"\d").ToString()));
			_button.HighlightEffect = new FillEffect {FillColor = new Color(156, 250, 255)};
			_button.GrayEffect = new TintEffect {TintColor = new Color(255, 255, 255, 77)};

			_button.PassthroughEvents = true;
			_button.Dragging.IsEnabled = true;

			_button.PressBegan += ButtonOnPressBegan;
			_button.PressMoved += ButtonOnPressMoved;
			_button.PressEnded += ButtonOnPressEnded;
			_button.Pressed += ButtonOnPressed;
			// The text is created with the graphic as its parent, and SetUpTextBox sizes it from
			// ParentSprite.
			_text = textFactory.Create(_data.Text, _button);
			_text.FontSize = 22;
			_text.WordWrap = true;

			CorrectRegion = _data.CorrectRegion;
			// _location stays fixed. Location moves the graphic itself, so the two can differ
			// until Show puts the graphic back at StartLocation.
			_location = _data.Location;
			IsInDiagram = false;
			_isGray = false;
		}

		/// <summary>
		/// Only the graphic and the audio are waited on; the text has no download.
		/// </summary>
		public IEnumerable<WaitEvent> Download()
		{
			return new List<WaitEvent>{_button.Download(), ButtonAudio.Download()};
		}

		/// <summary>
		/// Places the button first, then sizes the text from the graphic.
		/// </summary>
		public void Show()
		{
			_button.Location = _location;
			SetUpTextBox();

			_button.ZIndex = ButtonZindex;
			_text.ZIndex = ButtonTextZindex;

		}

		/// <summary>
		/// Unlike Ungray, this leaves _isGray unchanged.
		/// </summary>
		public void EnableAndUngray()
		{
			_button.Enable();
			_button.Ungray();
			_text.SetColor(Colors.Black);
		}

		/// <summary>
		/// Unlike Gray, this does not set _isGray, so IsGray stays false after it.
		/// </summary>
		public void DisableAndGray()
		{
			_button.Disable();
			_text.SetColor(Colors.Gray);
			_button.Gray();
		}

		public void Disable()
		{
			_button.Disable();
		}

		/// <summary>
		/// The font is scaled from its current size, so repeated calls compound: 22 at scale 0.5
		/// becomes 11, and a second call gives (int)5.5 = 5. The text width follows the resized
		/// graphic minus the 20-pixel padding.
		/// </summary>
		public void Resize(double scale)
		{
			_button.ZIndex = ButtonZindex;
			_text.ZIndex = ButtonTextZindex;

			_button.Resize(scale);
			_text.Width = _button.Width - TextPadding;
			_text.Height = _button.Height;
			_text.FontSize = (int)(_text.FontSize * scale);
		}


		private void SetUpTextBox()
		{
			_text.WordWrap = true;
			_text.Width = _text.ParentSprite.Width - TextPadding;
			_text.Height = _text.ParentSprite.Height;
			_text.TextAlignment = TextAlignment.Center;
			_text.VerticalContentAlignment = VerticalContentAlignment.Center;
			_text.Location = new Point(0, -4);
		}

		public void StartFlashing()
		{
			_button.StartFlashing();
        }

		public void StopFlashing()
		{
			_button.StopFlashing();
		}

		public void Gray()
		{
			_isGray = true;
			_button.Gray();
		}

		public void Ungray()
		{
			_isGray = false;
			_button.Ungray();
		}

		/// <summary>
		/// Re-raises with this Button as sender, which Buttons relies on when it casts sender.
		/// </summary>
		public void ButtonOnPressBegan(object sender, PressEventArgs e)
		{
			_buttonPressBegan.RaiseEvent(this, e);
		}

		private void ButtonOnPressMoved(object sender, PressEventArgs e)
		{
			_buttonPressMoved.RaiseEvent(this, e);
        }

		private void ButtonOnPressEnded(object sender, PressEventArgs e)
		{
			_buttonPressEnded.RaiseEvent(this, e);
		}

		private void ButtonOnPressed(object sender, PressEventArgs e)
		{
			_buttonPressed.RaiseEvent(this, e);
		}
	}
}
