using ValneRex.Framework;
using ValneRex.Sprites;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.EvidenceNeeded
{
    /// <summary>
    /// Extension helpers for the Evidence Needed activity's on-screen graphics.
    /// </summary>
    public static class EN_Extensions
    {
        /// <summary>
        /// Hides the graphic and its HighlightSprite (if there is one).
        /// </summary>
        /// <param name="sprite">The graphic sprite that is to be hidden.</param>
        public static void Hide(this IGraphic sprite)
        {
            // A null sprite is ignored, so callers can hide optional graphics without checking
            // first.
            if (sprite == null)
                return;
            sprite.Visible = false;
            if (sprite.HighlightSprite != null)
                sprite.HighlightSprite.Visible = false;
        }
    }
}
