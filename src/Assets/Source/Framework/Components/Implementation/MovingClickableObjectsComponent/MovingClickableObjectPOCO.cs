/*
 * Holds the raw, nullable settings for one moving clickable object, grouped into hit box,
 * background graphic, animation, foreground and attached sprite. The nullable flags let an unset
 * value differ from false. MovingClickableObjectSeed reads them into plain bools: unset grayed and
 * enabled flags become false, and unset visible flags become true.
 */
using QuaviTix;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class MovingClickableObjectPOCO
    {
        // Hit box
        public QuaviTix.Point HitBoxOffset { get; set; }
        public int HitBoxWidth { get; set; }
        public int HitBoxHeight { get; set; }
        public bool? HitBoxEnabled { get; set; }

        // Background graphic
        public string BackgroundGraphicName { get; set; }
        public QuaviTix.Point BackgroundGraphicOffset { get; set; }
        public bool? BackgroundGraphicVisible { get; set; }
        public bool? BackgroundGraphicGrayed { get; set; }

        // Animation
        public string AnimationName { get; set; }
        public QuaviTix.Point AnimationOffset { get; set; }
        public bool? AnimationVisible { get; set; }
        public bool? AnimationGrayed { get; set; }

        // Foreground
        public bool? IsForegroundText { get; set; }
        public string ForegroundName { get; set; }
        public QuaviTix.Point ForegroundSpriteOffset { get; set; }
        public bool? ForegroundSpriteVisible { get; set; }
        public bool? ForegroundSpriteGrayed { get; set; }
        public string ForegroundHighlightSpriteSuffix { get; set; }

        public string AttachedSpriteName { get; set; }
        public QuaviTix.Point AttachedSpriteOffset { get; set; }
    }
}
