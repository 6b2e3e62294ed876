using System;
using QuaviTix;

namespace Lanvania.Mercury
{
	/// <summary>
	/// You can use this to get and set the data for the avatar.
	/// Remeber to call SetAvatar after you make changes and to
	/// initialize with the current or default data.
	/// </summary>
	public interface IAvatarData
	{
		//these are setters that accept values so we can pass args to the event receivers.
		event Action AvatarChanged;

		/// <summary>
		/// Each setter raises its event with the new value so listeners can update the avatar.
		/// </summary>
		event EventHandler<ColorEventArgs> SkinColorSet;
		event EventHandler<ColorEventArgs> HairColorSet;
		event EventHandler<ColorEventArgs> EyeColorSet;
		event EventHandler<ColorEventArgs> ShirtColorSet;
		event EventHandler<ColorEventArgs> ShirtColor2Set;

		event EventHandler<IDEventArgs> ShirtPatternSet;
		event EventHandler<ColorEventArgs> PantsColorSet;
		event EventHandler<ColorEventArgs> PantsColor2Set;
		event EventHandler<IDEventArgs> PantsPatternSet;
		event EventHandler<FloatEventArgs> BodyThicknessSet;
		
		event EventHandler<IDEventArgs> ShirtTypeSet;
		event EventHandler<IDEventArgs> PantsTypeSet;
		event EventHandler<IDEventArgs> HairSet;
		event EventHandler<IDEventArgs> GlassesSet;
		event EventHandler<IDEventArgs> LogoSet;
		
		event EventHandler<ColorEventArgs> ShoeColorSet;

		event EventHandler<ColorEventArgs> HatColorSet;
		event EventHandler<ColorEventArgs> HatColor2Set;
		event EventHandler<FloatEventArgs> PantsThicknessSet;

		// get/set the Colors
		QuaviTix.Color SkinColor { get; set; }

		QuaviTix.Color HairColor { get; set; }

		QuaviTix.Color EyeColor { get; set; }

		QuaviTix.Color ShirtColor { get; set; }

		QuaviTix.Color ShirtColor2 { get; set; }

		int ShirtPattern { get; set; }

		QuaviTix.Color PantsColor { get; set; }

		QuaviTix.Color PantsColor2 { get; set; }

		int PantsPattern { get; set; }

		float BodyThickness { get; set; }

		ShirtType ShirtType { get; set; }

		PantsType PantsType { get; set; }

		int Hair { get; set; }

		int Glasses { get; set; }

		int Logo { get; set; }

		QuaviTix.Color ShoeColor { get; set; }

		QuaviTix.Color HatColor { get; set; }

		QuaviTix.Color HatColor2 { get; set; }

		float PantsThickness { get; set; }

		/// <summary>
		/// Compare with DefaultAvatarData to reset the avatar.
		/// </summary>
		AvatarDataSerializable CurrentAvatarData { get; }

		AvatarDataSerializable DefaultAvatarData { get; }

		void SetAvatar(AvatarDataSerializable data);
	}
}
