/*
 * Adapts the Renderer component on a wrapped GameObject to the renderer interfaces. Members look
 * up the component on every access instead of caching it, so they follow whichever Renderer is
 * attached at that moment. The material wrapper is created on first read and disposed along with
 * this component.
 */
using Assets.Plugins.Uniject.Primitives;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityRenderer : ComponentBase, IRenderer, IMeshRenderer
	{
		private readonly GameObject _gameObject;

		private IMaterial _material;

		public UnityRenderer(GameObjectBase parent, GameObject gameObject)
			: base(parent)
		{
			_gameObject = gameObject;
		}

		#region IDrawable implementation

		public bool Enabled
		{
			get
			{
				// A null GameObject reads as disabled and makes the setter a no-op, so Enabled is
				// usable after the object is gone.
				return _gameObject != null && _gameObject.GetComponent<Renderer>().enabled;
			}

			set
			{
				if (_gameObject != null)
				{
					_gameObject.GetComponent<Renderer>().enabled = value;
                }
			}
		}

		public Bounds Bounds
		{
			get
			{
				return _gameObject.GetComponent<Renderer>().bounds;
			}

			set
			{
			}
		}
        
		public IMaterial Material
		{
			get
			{
				if (_material == null)
				{
					// Unity's Renderer.material returns an instance for this renderer, so the
					// wrapper made here belongs to this component.
					_material = new UnityMaterial(_gameObject.GetComponent<Renderer>().material);
				}

				return _material;
			}
            set
            {
                _material = value;

                // The value must be a UnityMaterial, otherwise the cast throws; the cached wrapper
                // is replaced too, so later reads return it.
                _gameObject.GetComponent<Renderer>().material = ((UnityMaterial)value).InternalUnityObject;
            }
		}

		#endregion
                
        public bool IsInitialized
        {
            // True only once a Renderer component is attached to the GameObject.
            get { return _gameObject.GetComponent<Renderer>() != null; }
        }

		public bool CastShadows
		{
			get
			{
				return _gameObject.GetComponent<Renderer>().castShadows;
			}
			set
			{
				_gameObject.GetComponent<Renderer>().castShadows = value;
			}
		}

		public bool ReceiveShadows
		{
			get
			{
				return _gameObject.GetComponent<Renderer>().receiveShadows;
			}
			set
			{
				_gameObject.GetComponent<Renderer>().receiveShadows = value;
			}
		}

        public override void Dispose()
	    {
            // Disposes whatever material wrapper is held, including one assigned through the
            // setter.
            if (_material != null) _material.Dispose();
            base.Dispose();
	    }
	}
}
