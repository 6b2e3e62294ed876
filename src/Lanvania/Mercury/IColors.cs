/*
 * Supplies read-only colors: hue-named base colors, role colors for sprites, text, tutorial arrows
 * and tabs, and popup button colors.
 */
using QuaviTix;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Named palette used across the UI. Values come from the QuaviTix Color type, not
    /// UnityEngine.Color.
    /// </summary>
    public interface IColors
    {
        /// <summary>
        /// Hue-named base entries; the role entries below are separate properties, so any match
        /// with a base hue is up to the implementation.
        /// </summary>
        Color White { get; }
        Color BlueGray { get; }
        Color Gray20 { get; }
        Color TangerineYellow { get; }
        Color BostonUniversityRed { get; }
        Color AquamarineBlue { get; }
        Color OxfordBlue { get; }
        Color SunYellow { get; }
        Color MediumGreen { get; }
        Color HanBlue { get; }
        Color Ocean { get; }

        Color DefaultSpriteTint { get; }
        Color MaxedOutTextColor { get; }
        Color MaxedOutSpriteTint { get; }
        Color SilhouetteSpriteTint { get; }
        Color SufficientBitsTextColor { get; }
        Color InsufficientBitsTextColor { get; }
        Color LevelLockedBitsTextColor { get; }
        Color EquipTextColor { get; }
        /// <summary>
        /// The tutorial arrow background has one color normally and another when highlighted.
        /// </summary>
        Color TutorialArrowBGNormalColor { get; }
        Color TutorialArrowBGHighlightColor { get; }
        Color TabSpriteDefaultColor { get; }
        Color TabSprite2DefaultColor { get; }
        Color TabSpritePressedColor { get; }
        Color TabSprite2PressedColor { get; }
        Color DisabledTabSpriteColor { get; }

        /// <summary>
        /// Colors for the popup menu's yes, no and OK buttons.
        /// </summary>
        Color PopupMenuYesColor { get; }
        Color PopupMenuNoColor { get; }
        Color PopupMenuOKColor { get; }
    }
}
