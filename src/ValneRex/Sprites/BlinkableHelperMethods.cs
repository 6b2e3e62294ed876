/*
 * Extension methods that keep an IBlinkable's flags in step with its actions: starting or stopping
 * sets IsBlinking and then joins or leaves the blink manager, and each on/off setter stores
 * IsOnBlink before passing that same value to BlinkAction.
 */
namespace ValneRex.Sprites
{
	public static class BlinkableHelperMethods
	{
		public static void StartBlinking(this IBlinkable blinkable)
		{
			blinkable.IsBlinking = true;
			blinkable.AddToBlinkManager();
		}
		public static void StopBlinking(this IBlinkable blinkable)
		{
			blinkable.IsBlinking = false;
			blinkable.RemoveFromBlinkManager();
		}

		public static void SetBlinkOn(this IBlinkable blinkable)
		{
			blinkable.IsOnBlink = true;
			blinkable.BlinkAction(true);
		}

		public static void SetBlinkOff(this IBlinkable blinkable)
		{
			blinkable.IsOnBlink = false;
			blinkable.BlinkAction(false);
		}

		public static void ToggleBlinkState(this IBlinkable blinkable)
		{
			blinkable.IsOnBlink = !blinkable.IsOnBlink;
			blinkable.BlinkAction(blinkable.IsOnBlink);
		}
		public static void SetBlinkState(this IBlinkable blinkable, bool state)
		{
			blinkable.IsOnBlink = state;
			blinkable.BlinkAction(state);
		}
	}
}
