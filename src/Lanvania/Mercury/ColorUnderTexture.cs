/*
 * Reads and writes the _Color property of the assigned material. The material must be set, in the
 * inspector or through SetMaterial, before Color is used.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
	public class ColorUnderTexture : MonoBehaviour, IColorUnderTexture
	{
		const string COLOR_NAME = "_Color";

		public Material Material;

		public Color Color
		{
			get
			{
				return Material.GetColor(COLOR_NAME);
			}
			set
			{
				Material.SetColor(COLOR_NAME, value);
			}
		}

		public void SetMaterial(Material material)
		{
			Material = material;
		}
	}
}
