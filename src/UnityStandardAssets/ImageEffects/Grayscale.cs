/*
 * Redraws the camera image through the base class's shader material, passing it the ramp texture
 * and offset on every render.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[ExecuteInEditMode]
	[AddComponentMenu("Image Effects/Color Adjustments/Grayscale")]
	public class Grayscale : ImageEffectBase
	{
		public Texture	textureRamp;
		public float    rampOffset;
		
		// Called by camera to apply image effect
		void OnRenderImage (RenderTexture source, RenderTexture destination)
		{
			// Both properties are set before Blit, so each draw uses the current inspector values.
			material.SetTexture("_RampTex", textureRamp);
			material.SetFloat("_RampOffset", rampOffset);
			Graphics.Blit (source, destination, material);
		}
	}
}
