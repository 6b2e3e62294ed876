/*
 * Builds one prize box from three sprites taken from the activity: a base box graphic, a highlight
 * graphic and a lid animation, the last two created with the base box as their parent argument.
 * The prize, vowel and syllable sprites are handed in later, and each setter reparents its sprite
 * to the base box and fixes its layer, size and position. The box's Location is the base box's
 * Location. When the lid animation completes, its handler hides the lid, and from then on
 * IsCollidingWithTicket returns false.
 */
using System;
using SelvoVel;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.ReboteDeSilabas
{
	public class ReboteDeSilabasPrizeBox : IDisposable
	{
		/// <summary>
		/// Layer order inside the box, lowest first: base, prize, lid, then vowel and syllable
		/// sharing layer 3, with the highlight above everything at 4.
		/// </summary>
		private const int OpenBoxZIndex = 0;
		private const int PrizeZIndex = 1;
		private const int LidZIndex = 2;
		private const int VowelZIndex = 3;
		private const int OpenBoxHiZIndex = 4;

		public IAnimation Lid { get; private set; }
		private IGraphic _prize;
		private IText _vowel;
		private IText _syllable;
		readonly IGraphic _openBox;
        readonly IGraphic _openBoxHi;

		public IGraphic Prize
		{
			get { return _prize; }
			set
			{
				_prize = value;
				// After reparenting, the prize sits just above the box origin at (0, -5).
				_prize.ChangeParentTo(_openBox, false);
				_prize.ZIndex = PrizeZIndex;
				_prize.Location = new Point(0, -5);
			}
		}


		public IText Vowel
		{
			get { return _vowel; }
			set
			{
				_vowel = value;
				_vowel.ChangeParentTo(_openBox, false);
				_vowel.ZIndex = VowelZIndex;
				_vowel.FontSize = 120;
				_vowel.Width = 222;
				_vowel.Height = 180;
				_vowel.TextAlignment = TextAlignment.Center;
				_vowel.VerticalContentAlignment = VerticalContentAlignment.Center;
				_vowel.Location = Point.Origin;
			}
		}


		public IText Syllable
		{
			get { return _syllable; }
			set
			{
				_syllable = value;
				// The syllable shares the vowel's layer but starts hidden. At y 182 it lies just
				// below the vowel's 180-high area, so the two never overlap.
				_syllable.ChangeParentTo(_openBox, false);
				_syllable.ZIndex = VowelZIndex;
				_syllable.FontSize = 48;
				_syllable.Width = 124;
				_syllable.Height = 56;
				_syllable.TextAlignment = TextAlignment.Center;
				_syllable.VerticalContentAlignment = VerticalContentAlignment.Center;
				_syllable.Location = new Point(50, 182);
				_syllable.Visible = false;
			}
		}

		public Point Location
		{
			get { return _openBox.Location; }
			set { _openBox.Location = value; }
		}

		public IGraphic test_openBox
		{
			get { return _openBox; }
		}
		

		public ReboteDeSilabasPrizeBox(ReboteDeSilabas activity)
		{
			// The base box is created first because the highlight and the lid both take it as
			// their parent argument.
			_openBox = activity.InitializeGraphic("prize_box", null, false);
            _openBoxHi = activity.InitializeGraphic("prize_box_hi",_openBox,false);
            Lid = activity.InitializeAnimation("openBox",_openBox);
			_openBoxHi.Visible = false;
			//Do not change this. This registration point is PERFECT!!!!!!!!!!!!!!!!!!!!!!!!!
			_openBoxHi.RegPoint = new Point(5, -5);
			_openBoxHi.ZIndex = OpenBoxHiZIndex;
			_openBoxHi.Location = Point.Origin;
			Lid.Location = Point.Origin;
			_openBox.ZIndex = OpenBoxZIndex;
			Lid.ZIndex = LidZIndex;
			Lid.Location = new Point(5, 20);
			// Hiding the lid on completion is what turns off ticket collisions for this box.
			Lid.Completed += OpenBoxAnimationCompleted;
		}

		private void OpenBoxAnimationCompleted(object sender, EventArgs args)
		{
			// Only a sender that is a sprite gets hidden; any other sender is ignored.
			var sprite = sender as ISprite;
			if (sprite == null) return;
			sprite.Visible = false;
		}

		public bool IsCollidingWithTicket(ISprite ticket)
		{
			// Visibility is checked first, so a lid that has finished opening never reports a hit
			// and IsCollidingWith is not called.
			return Lid.Visible && ticket.IsCollidingWith(Lid);
		}

		public void Highlight()
		{
			_openBoxHi.Visible = true;
		}

		public void Unhighlight()
		{
			_openBoxHi.Visible = false;
		}


		public void Dispose()
		{
			_openBox.Dispose();
			_openBoxHi.Dispose();
			Lid.Dispose();
			_vowel.Dispose();
			_syllable.Dispose();
			_prize.Dispose();
		}
	}
}
