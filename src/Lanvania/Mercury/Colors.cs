/*
 * Supplies the palette: base colours, mostly built from fixed RGB values, and named UI roles that
 * each return one of them. Roles read through the base properties, so a role mapped to a built
 * colour also gets a fresh value on each read. Changing a base colour changes every role mapped to
 * it; for example Gray20 feeds both MaxedOutSpriteTint and SilhouetteSpriteTint. TangerineYellow
 * and SunYellow hold the same RGB but serve different roles, so either can be retuned alone.
 */
using QuaviTix;

namespace Lanvania.Mercury
{
	public class Colors : IColors
	{
		public Colors()
		{
		}

		public QuaviTix.Color White
		{
			// Returns the shared White from QuaviTix.Colors. The other base colours build a
			// new value on every read.
			get { return QuaviTix.Colors.White; }
		}

		public QuaviTix.Color BlueGray
		{
			get { return new QuaviTix.Color(102, 153, 153); }
		}

		public QuaviTix.Color Gray20
		{
			get { return new QuaviTix.Color(51, 51, 51); }
		}

		public QuaviTix.Color TangerineYellow
		{
			get { return new QuaviTix.Color(255, 192, 0); }
		}

		public QuaviTix.Color BostonUniversityRed
		{
			get { return new QuaviTix.Color(190, 25, 17); }
		}

		public QuaviTix.Color AquamarineBlue
		{
			get { return new QuaviTix.Color(94, 198, 204); }
		}

		public QuaviTix.Color OxfordBlue
		{
			get { return new QuaviTix.Color(18, 41, 76); }
		}

		public QuaviTix.Color SunYellow
		{
			get { return new QuaviTix.Color(255, 192, 0); }
		}

		public QuaviTix.Color MediumGreen
		{
			get { return new QuaviTix.Color(21, 190, 17); }
		}

		public QuaviTix.Color HanBlue
		{
			get { return new QuaviTix.Color(58, 108, 183); }
		}

		public QuaviTix.Color Ocean
		{
			get { return new QuaviTix.Color(3, 111, 131); }
		}

		public QuaviTix.Color SemiTransparentWhite
		{
			get { return new QuaviTix.Color(255, 255, 255, 50); }
		}

		public QuaviTix.Color DefaultSpriteTint
		{
			get { return White; }
		}

		public QuaviTix.Color MaxedOutTextColor
		{
			get { return BlueGray; }
		}

		public QuaviTix.Color MaxedOutSpriteTint
		{
			get { return Gray20; }
		}

		public QuaviTix.Color SilhouetteSpriteTint
		{
			get { return Gray20; }
		}

		public QuaviTix.Color SufficientBitsTextColor
		{
			get { return TangerineYellow; }
		}

		public QuaviTix.Color InsufficientBitsTextColor
		{
			get { return BostonUniversityRed; }
		}

		public QuaviTix.Color LevelLockedBitsTextColor
		{
			get { return AquamarineBlue; }
		}

		public QuaviTix.Color EquipTextColor
		{
			get { return MediumGreen; }
		}

		public QuaviTix.Color TutorialArrowBGNormalColor
		{
			get { return OxfordBlue; }
		}

		public QuaviTix.Color TutorialArrowBGHighlightColor
		{
			get { return SunYellow; }
		}
		
		/// <summary>
		/// The two tab sprites swap colours on press: the first goes from TangerineYellow to White,
		/// and the second from White to TangerineYellow.
		/// </summary>
		public QuaviTix.Color TabSpriteDefaultColor
		{
			get { return TangerineYellow; }
		}

		public QuaviTix.Color TabSprite2DefaultColor
		{
			get { return White; }
		}

		public QuaviTix.Color TabSpritePressedColor
		{
			get { return White; }
		}

		public QuaviTix.Color TabSprite2PressedColor
		{
			get { return TangerineYellow; }
		}

		public QuaviTix.Color DisabledTabSpriteColor
		{
			get { return SemiTransparentWhite; }
		}

		/// <summary>
		/// Popup buttons reuse the shop colours: yes matches EquipTextColor and no matches
		/// InsufficientBitsTextColor.
		/// </summary>
		public QuaviTix.Color PopupMenuYesColor
		{
			get { return MediumGreen; }
		}

		public QuaviTix.Color PopupMenuNoColor
		{
			get { return BostonUniversityRed; }
		}

		public QuaviTix.Color PopupMenuOKColor
		{
			get { return SunYellow; }
		}
	}
}
