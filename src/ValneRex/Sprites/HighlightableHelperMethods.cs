/*
 * Extension methods on IHighlightable that do nothing for a null target and keep the IsHighlighted
 * and IsFlashing flags in step with the object's own hooks. Highlight and Unhighlight call
 * _Highlight or _Unhighlight only when the flag shows a real change, so repeated calls are no-ops.
 */
using QuaviTix.Effects;
namespace ValneRex.Sprites
{
    public static class HighlightableHelperMethods
    {
        public static void SetHighlightEffectToDefault(this IHighlightable highlightable)
        {
            if (highlightable == null) return;
            // Replaces any existing effect on each call with a new glow of color (128, 255, 255).
            highlightable.HighlightEffect = new GlowEffect
            {
                GlowColor = new Common.Color(128, 255, 255)
            };
        }

        public static void StartFlashing(this IHighlightable highlightable)
        {
            if (highlightable == null) return;
            // IsFlashing is not checked first, so a second call registers with the flash manager
            // again.
            highlightable.AddToFlashManager();
            highlightable.IsFlashing = true;
        }

        public static void StopFlashing(this IHighlightable highlightable)
        {
            if (highlightable == null) return;
            highlightable.RemoveFromFlashManager();
            highlightable.IsFlashing = false;
        }

        public static void Highlight(this IHighlightable highlightable)
        {
            if (highlightable == null) return;
            // The flag is set after the hook runs, so the hook runs once per change of state.
            if (!highlightable.IsHighlighted)
            {
                highlightable._Highlight();
                highlightable.IsHighlighted = true;
            }
        }
        
        public static void Unhighlight(this IHighlightable highlightable)
        {
            if (highlightable == null) return;
            if (highlightable.IsHighlighted)
            {
                highlightable._Unhighlight();
                highlightable.IsHighlighted = false;
            }
        }
    }
}
