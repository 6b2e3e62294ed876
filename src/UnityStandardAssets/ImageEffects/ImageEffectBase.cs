using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// Requires a Camera because OnRenderImage in subclasses is only called for components on a
	/// camera.
	/// </summary>
	[RequireComponent (typeof(Camera))]
	[AddComponentMenu ("")]
	public class ImageEffectBase : MonoBehaviour
	{
		/// Provides a shader property that is set in the inspector
		/// and a material instantiated from the shader		
		public Shader shader;
		private Material m_Material;
		
		/// <summary>
		/// Turns the effect off when the platform has no image effects or the shader is missing or
		/// unsupported; the check runs once, so a shader assigned later does not re-enable it.
		/// </summary>
		protected virtual void Start()
		{
			if (!SystemInfo.supportsImageEffects)
			{
				enabled = false;
				return;
			}
			
			if (!shader || !shader.isSupported)
				enabled = false;
		}
		
		/// <summary>
		/// Creates the material lazily from the shader on first use and keeps it hidden and
		/// unsaved, so it never ends up in the scene file.
		/// </summary>
		protected Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material(shader);
					m_Material.hideFlags = HideFlags.HideAndDontSave;
				}	
				return m_Material;
			}
		}
		
		/// <summary>
		/// Destroys the lazily created material when disabled; the getter makes a new one if the
		/// component is enabled again.
		/// </summary>
		protected virtual void OnDisable()
		{
			if (m_Material)
			{
				DestroyImmediate(m_Material);
			}
		}
	}
}
