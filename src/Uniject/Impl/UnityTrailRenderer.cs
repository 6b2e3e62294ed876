/*
 * Puts a Unity TrailRenderer on the wrapped game object, reusing one already there or adding one,
 * with shadows off. The setters pass color, widths and lifetime straight to it. StopTrailing
 * zeroes the trail's time and StartTrailing restores the stored lifetime, so
 * SecondsBeforeTrailFadesOut must be set first or StartTrailing leaves time at 0.
 */
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityTrailRenderer : UnityRenderer, ITrailRenderer
	{
		readonly TrailRenderer _trailRenderer;
		
		/// <summary>
		/// Kept apart from the renderer's time because StopTrailing overwrites that with 0.
		/// </summary>
		float _secondsBeforeTrailFadesOut;
		
		public UnityTrailRenderer(GameObjectBase parent, GameObject gameObject)
			: base(parent,gameObject)
		{
			var go = gameObject;
			{
			
				_trailRenderer = go.GetComponent<TrailRenderer>();
				if (_trailRenderer == null)
				{
					_trailRenderer = go.AddComponent<TrailRenderer>();
				}
			
			}
			
 			_trailRenderer.castShadows = _trailRenderer.receiveShadows = false;
			// Each instance gets its own Material, so tinting one trail through Color leaves the
			// others alone.
			_trailRenderer.material = new Material(Shader.Find("Particles/Alpha Blended"));
		}
		
		
		public new Color32 Color
		{
			set
			{
				_trailRenderer.material.SetColor("_TintColor", value);
			}
		}
		
	
		public new int StartWidth
		{
			set
			{
				_trailRenderer.startWidth = value;
			}
		}
		
		public new int EndWidth
		{
			set
			{
				_trailRenderer.endWidth = value;
			}
		}
		
		public float SecondsBeforeTrailFadesOut
		{
			get
			{
				return _secondsBeforeTrailFadesOut;
			}
			set
			{
				_secondsBeforeTrailFadesOut = value;
				_trailRenderer.time = value ;
			}
		}
		
		public void StopTrailing()
		{
			if (_trailRenderer != null)
			{
				_trailRenderer.time = 0;
			}
		}
		
		public void StartTrailing()
		{
			if (_trailRenderer != null)
			{
				_trailRenderer.time = _secondsBeforeTrailFadesOut;
			}
		}
	}
}
