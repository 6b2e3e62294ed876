/*
 * A slide-in review panel with ten text fields, the title, character, setting, problem and
 * solution for a left and a right side, taken from the dataset's tray data. It also has a screen
 * dimmer, an arrow graphic and a 110×110 "Story Map" click area. Show parks the tray at x = -713
 * and lays out the texts. Each accepted click toggles IsTrayShowing, flips the arrow, fades the
 * dimmer and slides the tray in or out, and the arrow and label flash while the tray is open.
 */
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using System.Collections.Generic;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.StoryCircles
{
	public class ReviewTray
	{
		private const int ScreenDimmerZindex = 30;
		private const int TrayZindex = 31;
		private const int ButtonZindex = 32;
		private const int TextZindex = 32;
		private const int TextSize = 18;

		private readonly ITextFactory _textFactory;

		private readonly IGraphic _tray;
		private readonly IGraphic _screenDimmer;
		private readonly IGraphic _trayArrow;
		private readonly List<IText> _reviewText;

		/// <summary>
		/// The click area sits 700 pixels into the tray, so it rests at screen x 700 when the tray
		/// is in and 700 - 713 = -13 when it is out.
		/// </summary>
		private readonly Point _trayInPoint = new Point(0, 3);
		private readonly Point _trayOutPoint = new Point(-713, 3);
		private readonly Point _minimizeButtonPoint = new Point(729, 74);
		/// <summary>
		/// Index i pairs with the i-th string passed to AddTextToReviewText: 0–4 are the left
		/// title, character, setting, problem and solution, and 5–9 the right.
		/// </summary>
		private readonly List<Point> _textLocations = new List<Point>
		{
			new Point(43, 19),
			new Point(29, 116),
			new Point(198, 116),
			new Point(29, 267),
			new Point(29, 441),
			new Point(391, 19),
			new Point(376, 116),
			new Point(545, 116),
			new Point(376, 267),
			new Point(376, 441)
		};

		/// <summary>
		/// Point is reused here as X = width and Y = height.
		/// </summary>
		private readonly List<Point> _textWidthAndHeight = new List<Point>
		{
			new Point(281, 50),
			new Point(142, 86),
			new Point(142, 86),
			new Point(311, 113),
			new Point(311, 113),
			new Point(281, 50),
			new Point(142, 86),
			new Point(142, 86),
			new Point(311, 113),
			new Point(311, 113)
		};
		private readonly IRectangleSprite _trayButtonClickArea;
		private readonly IText _trayText;

		public bool IsTrayShowing { get; private set; }

		public ISprite Tray => _trayArrow;

		public IRectangleSprite TrayClickArea => _trayButtonClickArea;

		public ReviewTray(StoryCirclesDatasetData storyCirclesDatasetData, IMediaSet mediaSet,
			IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory)
		{
			_textFactory = textFactory;

			IsTrayShowing = false;

			_tray = graphicFactory.Create(mediaSet, "review_tray");
			_screenDimmer = graphicFactory.Create(mediaSet, "screen_dimmer");
			_trayArrow = graphicFactory.Create(mediaSet, "review_arrow_max", _tray);

			_trayButtonClickArea = rectangleFactory.Create(_tray);
			_trayButtonClickArea.Location = new Point(700, 0);
			_trayButtonClickArea.Enable();
			_trayText = _textFactory.Create("Story Map", _trayButtonClickArea);
			// The chained assignment sets all four values to 110.
			_trayButtonClickArea.Width = _trayButtonClickArea.Height = _trayText.Width = _trayText.Height = 110;
			_trayText.Location = new Point(19, 11);
			_trayText.SetColor(Colors.White);
			var whiteEffect = new TintEffect { TintColor = new Color(247, 148, 29) };
			_trayArrow.HighlightEffect = _trayText.HighlightEffect = whiteEffect;

			_trayArrow.Visible = true;
			_trayArrow.Location = _minimizeButtonPoint;

			_reviewText = new List<IText>();
			AddTextToReviewText(_tray,
				storyCirclesDatasetData.StoryCirclesTrayData.LeftTitle,
				storyCirclesDatasetData.StoryCirclesTrayData.LeftCharacter,
				storyCirclesDatasetData.StoryCirclesTrayData.LeftSetting,
				storyCirclesDatasetData.StoryCirclesTrayData.LeftProblem,
				storyCirclesDatasetData.StoryCirclesTrayData.LeftSolution,
				storyCirclesDatasetData.StoryCirclesTrayData.RightTitle,
				storyCirclesDatasetData.StoryCirclesTrayData.RightCharacter,
				storyCirclesDatasetData.StoryCirclesTrayData.RightSetting,
				storyCirclesDatasetData.StoryCirclesTrayData.RightProblem,
				storyCirclesDatasetData.StoryCirclesTrayData.RightSolution);
			_trayButtonClickArea.PressEnded += OnTrayClickAreaPressEnded;
		}

		/// <summary>
		/// Only the three graphics are waited on; the texts and the click area are not.
		/// </summary>
		public WaitEvent[] Download()
		{
			WaitEvent[] downloadWaitEvents =
			{
				_tray.Download(),
				_screenDimmer.Download(),
				_trayArrow.Download()
			};

			return downloadWaitEvents;
		}

		/// <summary>
		/// Appends in argument order, which is the order the layout lists index by.
		/// </summary>
		private void AddTextToReviewText(ISprite parentSprite, params string[] text)
		{
			for (var i = 0; i < text.Length; i++)
			{
				var currentText = _textFactory.Create(text[i], parentSprite);
				currentText.FontSize = TextSize;
				currentText.WordWrap = true;
				currentText.TextAlignment = TextAlignment.Center;
				_reviewText.Add(currentText);
			}
		}

		public void Show()
		{
			_screenDimmer.Location = new Point(0, 0);
			_screenDimmer.ZIndex = ScreenDimmerZindex;
			// The dimmer starts fully transparent and appears only through FadeIn when the tray
			// opens.
			_screenDimmer.Opacity = 0.0d;

			_tray.Location = _trayOutPoint;
			_tray.ZIndex = TrayZindex;
			// Fixed at ten, matching the ten strings passed in and the ten entries in each layout
			// list.
			for (var i = 0; i < 10; i++)
			{
				_reviewText[i].ZIndex = 32;
				_reviewText[i].Location = new Point(_textLocations[i].X, _textLocations[i].Y);
				_reviewText[i].Width = _textWidthAndHeight[i].X;
				_reviewText[i].Height = _textWidthAndHeight[i].Y;
			}
			_tray.Enable();
			_trayArrow.ZIndex = 32;
		}

		public void StopFlashing()
		{
			_trayArrow.StopFlashing();
			_trayText.StopFlashing();
		}

		public void StartFlashing()
		{
			_trayArrow.StartFlashing();
			_trayText.StartFlashing();
		}

		public void OnTrayClickAreaPressEnded(object sender, PressEventArgs e)
		{
			// Clicks are accepted only at one of the two resting positions, -13 or 700. Any other
			// ScreenX, such as partway through a slide, returns without toggling.
			if (_trayButtonClickArea.ScreenX != -13 && _trayButtonClickArea.ScreenX != 700) return;

			if (IsTrayShowing)
			{
				StopFlashing();
				// The arrow flips on every toggle, so its direction follows the open or closed
				// state.
				_trayArrow.FlipHorizontally();
				IsTrayShowing = false;
				_screenDimmer.FadeOut(1000, 0);
				_tray.SlideTo(_trayOutPoint, 1000, 0);
			}
			else
			{
				StartFlashing();
				_trayArrow.FlipHorizontally();
				IsTrayShowing = true;
				_screenDimmer.FadeIn(1000, 0);
				_tray.SlideTo(_trayInPoint, 1000, 0);
			}
		}
	}
}
