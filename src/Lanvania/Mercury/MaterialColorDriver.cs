/*
 * Keeps one colour slot of a material in step with the avatar's colours. At Start it takes the
 * renderer's material if none is set, then subscribes to the avatar-data events for its ColorType.
 * The enum names double as shader property names through ToString, so _Color and _Color2 must
 * match the shader.
 */
using QuaviTix.Extensions;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
	public class MaterialColorDriver : MonoBehaviour
	{
		public enum MaterialColor { _Color, _Color2 }

		public Material Material;
		public MaterialColor Color;
		public ColorType ColorType;

		[Inject]
		private IAvatarData _avatarData;

		public void Start()
		{
			if (Material == null)
			{
				var renderer = GetComponent<Renderer>();
				if (renderer != null)
					Material = renderer.material;
			}

			if(_avatarData == null)
			{
				Debug.LogError("AVATAR DATA IS DEAD");
			}

			switch (ColorType)
			{
				case ColorType.Skin:
					// Skin drivers follow both skin and hair, writing skin to _Color and hair to
					// _Color2 whatever the Color field says.
					_avatarData.SkinColorSet += (s,e) => {SetSkinColor(e, ColorType.Skin);};
					_avatarData.HairColorSet += (s,e) => {SetSkinColor(e, ColorType.Hair);};
					break;
				case ColorType.Hair:
					_avatarData.HairColorSet += SetColor;
					break;
				case ColorType.Eye:
					_avatarData.EyeColorSet += SetColor;
					break;
				case ColorType.Shirt:
					_avatarData.ShirtColorSet += SetColor;
					_avatarData.ShirtColor2Set += SetColor;
					break;
				case ColorType.Pants:
					_avatarData.PantsColorSet += SetColor;
					_avatarData.PantsColor2Set += SetColor;
					break;
				case ColorType.Shoes:
					_avatarData.ShoeColorSet += SetColor;
					break;
				case ColorType.Hat:
					_avatarData.HatColorSet += SetColor;
					_avatarData.HatColor2Set += SetColor;
					break;
			}
		}

		private void SetColor(object sender, ColorEventArgs e)
		{
			if (Material == null)
				return;

			// Only the tone matching this driver's slot is written, Color1 to _Color and Color2 to
			// _Color2; other pairs are ignored.
			if (Color == MaterialColor._Color && e.ColorType == TwoToneColorType.Color1)
				Material.SetColor(Color.ToString(), e.Color);
			else if (Color == MaterialColor._Color2 && e.ColorType == TwoToneColorType.Color2)
				Material.SetColor(Color.ToString(), e.Color);
		}

		private void SetSkinColor(ColorEventArgs e, ColorType type)
		{
			if (type == ColorType.Hair)
			{
				Material.SetColor(MaterialColor._Color2.ToString(), e.Color);
			}
			else if (type == ColorType.Skin)
			{
				Material.SetColor(MaterialColor._Color.ToString(), e.Color);
			}
		}
	}
}
