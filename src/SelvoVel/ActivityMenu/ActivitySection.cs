/*
 * Builds one section of the activity menu: a header plus a grid of tiles. ProcessChildren turns
 * each child of DisplayItem into a LessonItem parented to a rectangle container. It picks each
 * tile's background variant, texts and corner number from the child's type, style and the
 * section's key. Initialize sizes the background and header texts, then LayoutChildren places the
 * tiles in a wrapping grid below the header and sizes the container to that grid. Activities must
 * be filled before Initialize, or the layout has nothing to place. The section's size, location
 * and hit testing all come from the container, so its extent is the extent of its tiles.
 */
using System.Linq;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Sprites;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using System.Text.RegularExpressions;

namespace SelvoVel.ActivityMenu
{
	public class ActivitySection : ActivityMenuItem
	{
		/// <summary>
		/// Passed to the grid as its item spacing, so it separates tiles both across a row and
		/// between rows.
		/// </summary>
		private const int XSpacing = 18;
		/// <summary>
		/// The activity-type label is placed this many pixels above the top edge of its tile.
		/// </summary>
		private const int YSpacing = 20;

		// The desired width and height of a tile
		private const int ActivityTileWidth = 151;
		/// <summary>
		/// Every tile is initialized at this fixed size, and the same size is reserved for it in
		/// the grid.
		/// </summary>
		private const int ActivityTileHeight = 168;

		private readonly IFactory _factory;
		private readonly IMediaSet _mediaSet;
		/// <summary>
		/// Prefix of every tile background image name; for example, the "_outline" variant gives
		/// _sectionColor + "_outline_button".
		/// </summary>
		private readonly string _sectionColor;
		public List<LessonItem> Activities { get; private set; }
		/// <summary>
		/// Added to the header height to give the top of the first grid row.
		/// </summary>
		public int StartY { get; set; }
		private bool _visible;

		public Color NumberColor { get; set; }

		/// <summary>
		/// Parent of Background and of every tile, so moving it moves the whole section.
		/// </summary>
		private readonly IRectangleSprite _activityIconsContainer;

		public ActivitySection(IFactory factory, IMediaSet mediaSet, string sectionColor, ISprite parent = null)
			:base(factory.TextFactory)
		{
			_factory = factory;
			_mediaSet = mediaSet;
			_sectionColor = sectionColor;

			// The Location set here is set to the same value again in ProcessChildren.
			_activityIconsContainer = _factory.RectangleFactory.Create(parent);
			_activityIconsContainer.Location = new Point(10, 0);

			Background = factory.RectangleFactory.Create(_activityIconsContainer);
			Background.Location = new Point(0,0);

			Activities = new List<LessonItem>();
		}
		readonly Regex _fontSizeStyle = new Regex(@"FontSize=(\d+)");

		public override bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				// Pushes the flag to each tile and to the background; the container and
				// base.Visible are left as they are.
				_visible = value;
				Activities.ForEach(x => x.Visible = _visible);
				Background.Visible = _visible;
			}
		}

		/// <summary>
		/// Worked example for the text fitting below: parent width 600, X 10 and rate 0.1 give a
		/// width of 600-20-60 = 520, and X moves to 10+30 = 40.
		/// </summary>
		public override void Initialize(int width, int height)
		{
			Background.Width = width;
			Background.Height = height;

			var lastTextY = 0d;
			foreach (var text in Texts)
			{
				// resize
				text.Width = text.ParentSprite.Width - text.Location.X*2 -
				             text.ParentSprite.Width*TextShadingCompensationRate;
				// reposition
				text.Location = new Point(text.X + (text.ParentSprite.Width*TextShadingCompensationRate)/2, text.Y);

				if (text.VerticalContentAlignment == VerticalContentAlignment.Stretch)
				{
					text.Height = text.ParentSprite.Height - text.Location.Y;
					text.VerticalContentAlignment = VerticalContentAlignment.Stretch;
				}

				// Only a text that starts lower than every earlier one updates HeaderHeight, so
				// the header ends at the bottom of the lowest text. If all texts sit at Y 0 or
				// above it, HeaderHeight keeps its previous value.
				if (text.Y > lastTextY)
				{
					lastTextY = text.Y;
					HeaderHeight = text.NaturalHeight + text.Y;
				}
			}

			
			// Now do the activities
			LayoutChildren();
		}

		/// <summary>
		/// For each tile, the grid reserves the tile height plus the tile's own header height, and
		/// the tile is then shifted down by that header height. For example, StartY 0, HeaderHeight
		/// 40 and a tile header of 20 give a grid slot of (0,40), and the tile is placed at (0,60).
		/// </summary>
		private void LayoutChildren()
		{
			// The cast truncates a fractional header height.
			var layout = new SimpleGridLayout(XSpacing, 0, StartY + (int)HeaderHeight);
			for (var index = 0; index < Activities.Count; index++)
			{
				var activityMenu_activity = Activities[index].DisplayItem as ActivityMenu_ActivityInstance;
				if (activityMenu_activity != null)
				{
					if (activityMenu_activity.ActivityType != null)
					{
						// The uppercase type label sits YSpacing above the tile. It is added
						// before the tile's Initialize call.
						Activities[index].AddText(new Point(8, -YSpacing), activityMenu_activity.ActivityType.ToUpper(),
								ActivityMenu.ItemFontColor, ActivityMenu.ActivityTileTypeFontSize, TextAlignment.Center,
								VerticalContentAlignment.Top);
					}

				}
				Activities[index].Initialize(ActivityTileWidth, ActivityTileHeight);
				Activities[index].Location = layout.GetNextPosition(ActivityTileWidth, ActivityTileHeight + Activities[index].HeaderHeight);
				Activities[index].Location = new Point(Activities[index].Location.X,
					Activities[index].Location.Y + Activities[index].HeaderHeight);
				if (Activities[index].Location.Y == 276)
				{
					Activities[index].Location = new Point(Activities[index].Location.X, Activities[index].Location.Y + 3);
				}
			}

			// Height and Width report these values, so the section's size is the grid's extent.
			_activityIconsContainer.Height = layout.MaxHeight;
			_activityIconsContainer.Width = layout.MaxWidth;
		}

		private Color GetFirstTextColor()
		{
			Color color;
			// we're doing this before Init()
			foreach (var text in Texts)
			{
				color = text.GetText().GetColorFromText();
				if (text.GetText().GetColorFromText() != default(Color))
				{
					return color;
				}
			}

			return color = new Color();
		}

		public override double Height
		{
			get { return _activityIconsContainer.Height; }
			// The setter writes to base, but the getter reads the container, so setting Height
			// does not change what is read back.
			set { base.Height = value; }
		}

		public override double Width
		{
			get { return _activityIconsContainer.Width; }
			set { base.Width = value; }
		}

		/// <summary>
		/// Moving the container also moves Background and every tile parented to it.
		/// </summary>
		public override Point Location
		{
			get { return _activityIconsContainer.Location; }
			set
			{
				_activityIconsContainer.Location = value;
			}
		}

		/// <summary>
		/// A hit anywhere inside the container counts, including gaps between tiles.
		/// </summary>
		public override bool HitTest(Point pressPoint)
		{
			return _activityIconsContainer.HitTest(pressPoint);
		}

		public bool DraggedTooFarToFirePressEvent
		{
			get { return _activityIconsContainer.Dragging.WasDraggedTooFarToFirePressedEvent; }
		}

		public override void Gray()
		{
			(Background as IGraphic).Gray();
		}


		/// <summary>
		/// Creates one LessonItem per child, in child order, and adds its WaitEvents to the
		/// section's own. There are three branches: child types containing "Tile", activity
		/// instances, and everything else.
		/// </summary>
		protected override void ProcessChildren()
		{
			// Overrides any Location set before this method runs.
			_activityIconsContainer.Location = new Point(10,0);
			// Counts from 1, in child order, only the activities that get the corner image.
			var numberCounter = 0;
			foreach (var child in DisplayItem.Children)
			{
				// A null MediaName becomes "" for the two non-Tile branches, and LessonItem
				// creates no icon for an empty name.
				string mediaNameWithoutExtension = child.MediaName ?? "";
				LessonItem lessonItem = null;
				if (child.Type.Contains("Tile"))
				{
					var style = child.Style;
					// These defaults hold unless the style overrides them.
					int fontSize = 22;
					var imageVariant = "_solid";
					if (style != null)
					{
						// check if a new icon variant has been used
						if (style.Contains("Outline"))
						{
							imageVariant = "_outline";
						}
						// This check comes after "Outline", so a style containing both words gets
						// "_mask".
						if (style.Contains("Activity"))
						{
							imageVariant = "_mask";
						}

						// once we support multiple font sizes, we might want the Font class, not just font size
						var matchFontSize = _fontSizeStyle.Match(style);
						if (matchFontSize.Success)
						{
							// The pattern accepts any run of digits, so a number too large for int
							// makes int.Parse throw.
							fontSize = int.Parse(matchFontSize.Groups[1].ToString());
						}
					}
					else if (child.Type == "BookTile")
					{
						// A BookTile gets "_mask" only when it has no style; when it has a style,
						// the style checks above decide the variant.
						imageVariant = "_mask";
					}

					var bgImg = _sectionColor+imageVariant+"_button";
					// child.MediaName becomes the icon; when it is null or empty, the tile has no
					// icon.
					lessonItem = new LessonItem(_factory, _mediaSet, bgImg, child.MediaName, null, _activityIconsContainer)
					{
						DisplayItem = child,
						TextShadingCompensationRate = 0
					};

					if (child.Type == "BookTile")
					{
						if (child.Title != null)
						{
							lessonItem.AddText(new Point(8, 103), child.Title, new Color(56, 145, 201), 14, TextAlignment.Center,
								VerticalContentAlignment.Stretch, FontFamily.Underlined);
						}
					}
					else
					{
						// The display text is attached to the icon, so it moves with it, and is
						// limited to a width of 40. With no icon, AddTextAsChildOfIcon adds
						// nothing.
						if (child.MediaName == "PassageBlankTitlePage")
						{
							lessonItem.AddTextAsChildOfIcon(new Point(80, 5), child.DisplayText, Colors.Black, 9, TextAlignment.Center,
								VerticalContentAlignment.Top, 40);
							if (child.Title != null)
							{
								lessonItem.AddText(new Point(8, 103), child.Title, new Color(56, 145, 201), 14, TextAlignment.Center,
									VerticalContentAlignment.Stretch, FontFamily.Underlined);
							}
						}
						else
						{
							// DisplayText wins whenever it is non-null, even when empty; Title is
							// used only when DisplayText is null.
							if (child.Title != null && child.DisplayText == null)
							{
								lessonItem.AddText(new Point(10, 0), child.Title, new Color(56, 145, 201), fontSize,
									TextAlignment.Center, VerticalContentAlignment.Stretch);
							}
							if (child.DisplayText != null)
							{
								lessonItem.AddText(new Point(10, 0), child.DisplayText, new Color(56, 145, 201), fontSize,
									TextAlignment.Center, VerticalContentAlignment.Stretch);
							}
						}
					}
				}
				else if (child is ActivityMenu_ActivityInstance)
				{
					// Display Item is an activity
					string backgroundImage3 = null;
					// The test uses the section's key, not the child's, so every activity in such
					// a section gets the corner image and a number.
					if (DisplayItem.Key.Contains("pa_position") || DisplayItem.Key.Contains("blending"))
					{
						backgroundImage3 = "blue_lesson_corner";
					}

					lessonItem = new LessonItem(_factory, _mediaSet, _sectionColor + "_mask" + "_button", mediaNameWithoutExtension, backgroundImage3, _activityIconsContainer)
					{
						DisplayItem = child,
						TextShadingCompensationRate = 0
					};

					// The name label appears only when Title is set; a non-empty DisplayText is
					// shown in its place.
					if (child.Title != null)
					{
						if (!string.IsNullOrEmpty(child.DisplayText))
						{
							lessonItem.AddText(new Point(8, 103), child.DisplayText, ActivityMenu.ItemFontColor,
								ActivityMenu.ActivityTileNameFontSize, TextAlignment.Center,
								VerticalContentAlignment.Stretch, FontFamily.Underlined);
						}
						else
						{
							lessonItem.AddText(new Point(8, 103), child.Title, ActivityMenu.ItemFontColor,
								ActivityMenu.ActivityTileNameFontSize, TextAlignment.Center,
								VerticalContentAlignment.Stretch, FontFamily.Underlined);
						}
					}

					if (backgroundImage3 != null)
					{
						numberCounter++;
						var numberCounterString = "" + numberCounter;
						var startPoint = new Point(9, 5);
						// For example, counter 10 gives "10", which has length 2, so the left
						// margin shrinks from 9 to 4.
						if (numberCounterString.Length > 1)
						{
							// use smaller left margin for numbers with two or more digits
							startPoint = new Point(4, 5);
						}
						lessonItem.AddText(startPoint, numberCounterString, Colors.White, 18, TextAlignment.Left);
					}
				}
				else
				{
					// Somehow this sometimes gets a ActivityMenu_Lesson as well as a ActivityMenu_ActivityInstance
					lessonItem = new LessonItem(_factory, _mediaSet, _sectionColor + "_mask" + "_button", mediaNameWithoutExtension, null, _activityIconsContainer)
					{
						DisplayItem = child,
						TextShadingCompensationRate = 0
					};
				}

				// Each branch above creates a tile, so lessonItem is set here.
				Activities.Add(lessonItem);
				WaitEvents.AddRange(lessonItem.WaitEvents);
			}
		}

		/// <summary>
		/// Returns the first tile, in list order, whose hit test succeeds, or null when no tile is
		/// hit.
		/// </summary>
		public ActivityMenu_DisplayItem FindActivityPressed(Point pressPoint)
		{
			foreach (var activity in Activities)
			{
				if (activity.HitTest(pressPoint))
				{
					return activity.DisplayItem;
				}
			}
			return null;
		}

		public override void Dispose()
		{
			base.Dispose();
			foreach (var activity in Activities)
			{
				activity.Dispose();
			}
		}
	}
}
