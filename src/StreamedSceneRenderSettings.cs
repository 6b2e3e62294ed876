/*
 * At Start, copies this object's skybox, if there is one, and optionally a flat ambient colour
 * into the scene-wide RenderSettings.
 */
using UnityEngine;
using Lanvania.Mercury;

public class StreamedSceneRenderSettings : MonoBehaviour
{
	public Material skybox;
	public bool UseAmbientColor;
	public Color AmbientColor;
	
	// Use this for initialization
	public void Start()
	{
		if (skybox != null)
		{
			RenderSettings.skybox = skybox;
		}
		
		if (UseAmbientColor)
		{
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
			RenderSettings.ambientLight = AmbientColor;
		}
	}
}
