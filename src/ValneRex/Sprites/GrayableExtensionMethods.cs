/*
 * Extension methods for graying sprites: Enable and Disable first change the sprite's enabled
 * state and then optionally ungray or gray it, while Gray and Ungray check IsGrayed so each effect
 * runs only on a real change.
 */
using QuaviTix.Effects;

namespace ValneRex.Sprites
{
	public static class GrayableExtensionMethods
	{
		public static void SetGrayEffectToDefault(this IGrayable grayable)
		{
			grayable.GrayEffect = new GrayscaleEffect();
		}

		/// <summary>
		/// base enable method
		/// </summary>
		/// <param name="grayable"></param>
		/// <param name="ungray"></param>
		public static void Enable(this IGrayable grayable, bool ungray)
		{
			((ISprite) grayable).Enable();
			// The cast above means the grayable must also be an ISprite.
			if (ungray) Ungray(grayable);
		}

		/// <summary>
		/// base disable method
		/// </summary>
		/// <param name="grayable"></param>
		/// <param name="gray"></param>
		public static void Disable(this IGrayable grayable, bool gray)
		{
			((ISprite) grayable).Disable();
			if (gray) Gray(grayable);
		}

		public static void Gray(this IGrayable grayable)
		{
			if (!grayable.IsGrayed)
			{
				grayable._Gray();
				grayable.IsGrayed = true;
			}
		}

		public static void Ungray(this IGrayable grayable)
		{
			if (grayable.IsGrayed)
			{
				grayable._Ungray();
				grayable.IsGrayed = false;
			}
		}
	}
}
