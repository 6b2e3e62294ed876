/*
 * A clickable comic character that cycles through candidate graphics. Index 0 is an outline
 * placeholder; the rest are either a fixed miniset with one graphic per gender letter or randomly
 * named characters that skip names already taken. The outline and its highlight are downloaded
 * before the constructor goes on; the other graphics only start downloading. Show waits until
 * every graphic is downloaded, then positions and hides them all and shows the outline. Each press
 * moves to the next graphic, wrapping to index 1 so the outline is not shown again, and restarts
 * the activity's timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.ComicTalk
{
	public class ChangeableCharacter
	{
		/// <summary>
		/// The highlight graphic uses this name plus "_hi".
		/// </summary>
		private const string OutlineGraphicName = "character_outline";

		private EventHandler _clickedFirstTime;
		private readonly IGraphic _outlineHighlight;
		private readonly IRandomFactory _random;
		private readonly Activity _parentActivity;
		private readonly Utilities.CharacterLocation _side;
		/// <summary>
		/// Index of the graphic currently shown; 0 means the outline.
		/// </summary>
		private int _visibleIndex;
		/// <summary>
		/// _possibleCharacters and _possibleCharactersPoints are parallel: the point at index i
		/// places graphic i.
		/// </summary>
		private readonly List<IGraphic> _possibleCharacters;
		private readonly List<Point> _possibleCharactersPoints;
		private bool _isRotated;
		/// <summary>
		/// Only the first letter of each entry, f, m or s, goes into character names.
		/// </summary>
		private readonly List<String> _gender = new List<String>{"female","male","special"};

		public event EventHandler ClickedFirstTime
		{
			add { _clickedFirstTime += value; }
			remove { _clickedFirstTime -= value; }
		}
		public List<String> PossibleCharacterNames { get; set; } 

		public ChangeableCharacter(Activity parentActivity, IRandomFactory random, String characterSet, Utilities.CharacterLocation side, Point location, List<String> takenChars = null)
		{
			_random = random;
			PossibleCharacterNames = new List<string>();
			_possibleCharacters = new List<IGraphic>();
			_possibleCharactersPoints = new List<Point>();
			_isRotated = false;
			_side = side;
			_parentActivity = parentActivity;
			_possibleCharactersPoints.Add(location);

			var outlineGraphic = parentActivity.InitializeGraphic(OutlineGraphicName, null);
			// WaitFor keeps the outline downloaded before it is used, unlike the character
			// graphics, which only start downloading.
			parentActivity.StateManager.WaitFor(outlineGraphic.Download());
			_outlineHighlight = parentActivity.InitializeGraphic(OutlineGraphicName + "_hi", null);
			parentActivity.StateManager.WaitFor(_outlineHighlight.Download());
			_possibleCharacters.Add(outlineGraphic);
			// This highlight sprite is what PressBegan, PressEnded and FlashOutlineOnAudio show.
			_possibleCharacters[0].HighlightSprite = _outlineHighlight;

			// Miniset names take the fixed path, and takenChars is not used for them.
			if (characterSet.Contains("miniset"))
			{
				AddMinisetCharacters(characterSet, location);
			}
			else
			{
				AddRandomCharacters(characterSet, location, takenChars);
			}
			AddPressEvents();
		}

		private void AddRandomCharacters(string characterSet, Point location, List<string> takenChars = null)
		{
			for (var i = 0; i < 3; i++)
			{
				var point = location;
				// The name is the set, an underscore, the gender letter and a random number, e.g.
				// "x_f" plus the drawn number for set "x".
				var characterName = characterSet + "_" + _gender[i][0] + _random.Next(1, 4);
				if (_gender[i] == "special")
				{
					int noOfCharacters = 4;
					// Special characters draw with an upper bound of 15 for "neutral_set" and 4
					// otherwise.
					if (characterSet == "neutral_set") noOfCharacters = 15;
					characterName = characterSet + "_" + _gender[i][0] + _random.Next(1, noOfCharacters);
					//hardcording the positions for the neutral character set
					switch (characterName)
					{
						case "neutral_set_s11":
							point = Utilities.IsLeft(_side) ? new Point(375, 191) : new Point(420, 191);
							break;
						case "neutral_set_s12":
							point = Utilities.IsLeft(_side) ? new Point(360, 198) : new Point(434, 198);
							break;
						case "neutral_set_s13":
							point = Utilities.IsLeft(_side) ? new Point(399, 211) : new Point(396, 211);
							break;
						case "neutral_set_s14":
							point = Utilities.IsLeft(_side) ? new Point(440, 209) :  new Point(360, 209);
							break;
					}
				}
				// A taken name is skipped before anything is added to either list, so the lists
				// stay aligned even when fewer than three characters are added.
				if (takenChars != null && takenChars.Contains(characterName))
					continue;
				PossibleCharacterNames.Add(characterName);
				var graphic = _parentActivity.InitializeGraphic(characterName, null);
				graphic.Download();
				_possibleCharacters.Add(graphic);
				_possibleCharactersPoints.Add(point);
			}
		}

		private void AddMinisetCharacters(String characterSet, Point location)
		{
			for (var i = 0; i < _gender.Count; i++)
			{
				// Because characterSet is reassigned, the underscore prefix is added once; e.g.
				// "50_apples_miniset" becomes "_50_apples_miniset_f", "_50_apples_miniset_m" and
				// "_50_apples_miniset_s".
				if (characterSet == "21_balloons_miniset" || characterSet == "50_apples_miniset")
					characterSet = "_" + characterSet;
				string characterName = characterSet + "_" + _gender[i][0];
				PossibleCharacterNames.Add(characterName);
				var graphic = _parentActivity.InitializeGraphic(characterName, null);
				graphic.Download();
				_possibleCharacters.Add(graphic);
				_possibleCharactersPoints.Add(location);
			}
		}

		private void AddPressEvents()
		{
			foreach (var g in _possibleCharacters)
			{
				// Every graphic, the outline included, gets this handler, so a press on whichever
				// graphic is visible advances the cycle.
				g.Pressed += (s, e) =>
				{
					if (_possibleCharacters[_visibleIndex].IsHighlighted)
						_possibleCharacters[_visibleIndex].Unhighlight();
					if (_visibleIndex == 0)
					{
						// Raised only when leaving the outline, which happens once because later
						// wraps go to index 1.
						_clickedFirstTime.RaiseEvent(this, e);
					}
					_possibleCharacters[_visibleIndex].Visible = false;
					_visibleIndex++;
					// With four graphics the order is 0, 1, 2, 3, 1, 2, 3 and so on.
					if (!(_visibleIndex < _possibleCharacters.Count())) _visibleIndex = 1;
					_possibleCharacters[_visibleIndex].Visible = true;

					//stopping the time out manager if set by any stage activity clicking on the character
					//Character needs to be clicked on to continue
					_parentActivity.TimeOutManager.Stop();
					_parentActivity.TimeOutManager.Start(2000);
				};
			}

			_possibleCharacters[0].PressBegan += (s, e) => _possibleCharacters[0].Highlight();

			_possibleCharacters[0].PressEnded += (s, e) => _possibleCharacters[0].Unhighlight();
		}

		public void Show(bool enabled = false)
		{
			// This loop blocks until every graphic reports IsDownloaded.
			while (!AreAllCharactersDownloaded())
			{
			}

			for (var i = 0; i < _possibleCharacters.Count; i++)
			{
				var g = _possibleCharacters[i];
				
				if(enabled) g.Enable();
				// All graphics start hidden; only the outline is made visible at the end.
				g.Visible = false;
				g.CenterRegPoint();
				if (g.IsDownloaded)
				{
					PrepareGraphic(i, g);
					if (g.HighlightSprite != null) g.HighlightSprite.Location = g.Location;
				}
			}

			// Setting this after the loop keeps a second Show from flipping the graphics back.
			if (_side == Utilities.CharacterLocation.Right && !_isRotated)
				_isRotated = true;

			_possibleCharacters[0].Visible = true;
			// The highlight must share the outline's registration point to line up with it.
			_possibleCharacters[0].HighlightSprite.RegPoint = _possibleCharacters[0].RegPoint;
		}

		private void PrepareGraphic(int i, IGraphic g)
		{
			// With point (400, 200), width 100 and height 80, the location is (350, 240) on the
			// left and (450, 240) on the right.
			var x = Utilities.IsLeft(_side)
				? _possibleCharactersPoints[i].X - g.Width/2
				: _possibleCharactersPoints[i].X + g.Width/2;
			var y = _possibleCharactersPoints[i].Y + g.Height/2;
			g.Location = new Point(x, y);

			if (_side == Utilities.CharacterLocation.Right && !_isRotated)
			{
				g.FlipHorizontally();
			}
		}

		public void Disable(bool cleanUp = false)
		{
			foreach (var possibleCharacter in _possibleCharacters)
			{
				possibleCharacter.Disable();
			}
		}

		public bool AreAllCharactersDownloaded()
		{
			var allDownloaded = true;
			foreach (var possibleCharacter in _possibleCharacters)
				allDownloaded &= possibleCharacter.IsDownloaded;
			return allDownloaded;
		}

		public bool IsOutline
		{
			get { return _visibleIndex == 0; }
			// Assignments are ignored; the value depends only on the visible index.
			set { }
		}

		/// <summary>
		/// Returns the highlight sprite of the outline, not the outline graphic itself.
		/// </summary>
		public IGraphic CharaterOutline
		{
			get { return _outlineHighlight; }
		}

		public void EnableCharacter()
		{
			foreach (var possibleCharacter in _possibleCharacters)
				possibleCharacter.Enable();
		}

		public void FlashOutlineOnAudio(IAudio audio)
		{
			// The outline is highlighted every time the audio starts.
			audio.Started += (s, e) => _possibleCharacters[0].Highlight();
		}
		public void EnableButtonOnOutlineClick(IGraphic button)
		{
			// This adds to the outline's handlers, so the button is revealed and enabled whenever
			// the outline is pressed.
			_possibleCharacters[0].Pressed += (s, e) =>
			{
				_possibleCharacters[0].Unhighlight();
				button.Ungray();
				button.Visible = true;
				button.Enable();
			};
		}

		protected virtual void OnClickedFirstTime(EventArgs e)
		{
			_clickedFirstTime.RaiseEvent(this, e);
		}
	}
}
