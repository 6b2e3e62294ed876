using QuaviTix.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValneRex.Primitives
{
	/// <summary>
	/// Base abstract class for GameObjects
	/// </summary>
	public abstract class GameObjectBase
	{
		#region Events

		private EventHandler _moveCompleted;
		private EventHandler _fadeUpdated;
		private EventHandler _fadeCompleted;
		private EventHandler _resizeCompleted;

		/// <summary>
		/// Raised when the game object has finished moves its position
		/// </summary>
		public event EventHandler MoveCompleted
		{
			add { _moveCompleted += value; }
			remove { _moveCompleted -= value; }
		}

		public void OnMoveCompleted()
		{
			// RaiseEvent is an extension method, so it is called even when no handler is attached.
			_moveCompleted.RaiseEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raied when the game object has updated its fade
		/// </summary>
		public event EventHandler FadeUpdated
		{
			add { _fadeUpdated += value; }
			remove { _fadeUpdated -= value; }
		}

		public void OnFadeUpdated(float currentOpacity)
		{
			// The sender gets an OpacityFadeEventArgs typed as plain EventArgs and must cast it to
			// read the opacity.
			_fadeUpdated.RaiseEvent(this, new OpacityFadeEventArgs { CurrentOpacity = currentOpacity });
		}

		/// <summary>
		/// Raied when the game object has completed all fade updates
		/// </summary>
		public event EventHandler FadeCompleted
		{
			add { _fadeCompleted += value; }
			remove { _fadeCompleted -= value; }
		}

		public void OnFadeCompleted()
		{
			_fadeCompleted.RaiseEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raised when the game object completes its resize
		/// </summary>
		public event EventHandler ResizeCompleted
		{
			add { _resizeCompleted += value; }
			remove { _resizeCompleted -= value; }
		}

		public void OnResizeCompleted()
		{
			_resizeCompleted.RaiseEvent(this, EventArgs.Empty);
		}

		#endregion

        /// <summary>
        /// Method for loading Don't Destroy On Load
        /// </summary>
		public abstract void DontDestroyOnLoad();

		/// <summary>
		/// Are we active. 
		/// See <seealso cref="UnityGameObject.Active"/>
		/// </summary>
		public abstract bool Active { get; set; }

		/// <summary>
		/// <see cref="UnityGameObject.Name"/>
		/// </summary>
		public abstract string Name { get; set; }

		/// <summary>
		/// <see cref="UnityGameObject.Layer"/>
		/// </summary>
		public abstract int Layer { get; set; }

		/// <summary>
		/// <see cref="UnityGameObject.Tag"/>
		/// </summary>
		public abstract string Tag { get; set; }

		/// <summary>
		/// Locates the game object with the specified name.
		/// </summary>
		/// <param name="name">Name of object to search for. Can be a hierarchal path.</param>
		/// <returns>A game object or null if not found.</returns>
		public abstract GameObjectBase Find(string name);

		/// <summary>
		/// Finds the children.
		/// </summary>
		/// <param name="nameContains">The name contains.</param>
		/// <returns></returns>
		public abstract List<GameObjectBase> FindChildren(string nameContains = "");

		/// <summary>
		/// Provides access to the UnityEngine.GameObject
		/// </summary>
		public abstract object GameObjectImpl { get; }

		/// <summary>
		/// A list of components
		/// </summary>
		private readonly List<ComponentBase> _components = new List<ComponentBase>();
		/// <summary>
		/// New components wait here until the next Update so that _components is not changed while
		/// it is being iterated.
		/// </summary>
		private readonly List<ComponentBase> _componentsAddedLastUpdate = new List<ComponentBase>();

        /// <summary>
        /// Transform interface
        /// </summary>
		public ITransform Transform { get; protected set; }

        /// <summary>
        /// Renderer interface
        /// </summary>
		public IRenderer Renderer { get; protected set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="GameObjectBase" /> class.
		/// </summary>
		protected GameObjectBase() { }

		/// <summary>
		/// Adds the component.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		protected abstract T AddComponent<T>();

		/// <summary>
		/// Registers a component with its owner GameObject
		/// </summary>
		/// <param name="componentBase">The component to register</param>
		public void RegisterComponent(ComponentBase componentBase)
		{
			// The component only starts getting callbacks on the next active Update, after it is
			// moved into _components.
			_componentsAddedLastUpdate.Add(componentBase);
		}

		/// <summary>
		/// Determines if the sprite is destroyed.
		/// </summary>
		public bool Destroyed { get; private set; }

		/// <summary>
		/// Destroys this instance.
		/// </summary>
		public virtual void Destroy(float time = 0)
		{
			// Repeat calls do nothing, so components are disposed once only.
			if (Destroyed) return;

			Destroyed = true;

			// Components still waiting in _componentsAddedLastUpdate are not disposed here.
			foreach (var component in _components)
			{
				component.Dispose();
			}

			// Dropping the handlers after disposing keeps a destroyed object from raising events
			// to old subscribers.
			_resizeCompleted = null;
			_fadeUpdated = null;
			_fadeCompleted = null;
			_moveCompleted = null;
		}

		/// <summary>
		/// The game loop Update.
		/// </summary>
		public void Update()
		{
			// Inactive objects neither run components nor take in pending ones, so those stay
			// queued until the object is active again.
			if (!Active) return;

			if (_componentsAddedLastUpdate.Count > 0)
			{
				// Pending components are moved in before the loop, so one registered last frame
				// gets OnUpdate this frame.
				_components.AddRange(_componentsAddedLastUpdate);
				_componentsAddedLastUpdate.Clear();
			}

			//note can not use foreach here because MonoBehaviours might create new Components.
			for (int i = 0; i < _components.Count; i++)
			{
				// The count is read on every pass, so anything appended to _components during the
				// loop is also run in the same pass.
				_components[i].OnUpdate();
			}
		}

		/// <summary>
		/// The GUI loop
		/// </summary>
		public virtual void OnGUI()
		{
			if (!Active) return;

			// Only components already moved in by Update take part; pending ones are skipped.
			for (int i = 0; i < _components.Count; i++)
			{
				_components[i].OnGUI();
			}
		}

		/// <summary>
		/// Called by Unity's OnAppliationQuit
		/// </summary>
		public void OnApplicationQuit()
		{
			if(!Active) return;

			for (int i = 0; i < _components.Count; i++)
			{
				_components[i].OnApplicationQuit();
			}
		}

		/// <summary>
		/// Called by Unity's OnApplicationPause.
		/// </summary>
		public void OnApplicationPause(bool pause)
		{
			if (!Active) return;

			for (int i = 0; i < _components.Count; i++)
			{
				_components[i].OnApplicationPause(pause);
			}
		}

		/// <summary>
		/// Finds the component. Note: unlike Unity's Component, this does
		/// not search child game objects.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public T Component<T>() where T : class
		{
			//if we don't have a component of the right type for us, add one.
			var component =
				_components.OfType<T>().Select(componentBase => componentBase).FirstOrDefault() ??
				_componentsAddedLastUpdate.OfType<T>().Select(componentBase => componentBase).FirstOrDefault();

			// A missing component is created with AddComponent, so this call can add a component
			// as a side effect.
			return component ?? AddComponent<T>();		
		}

		/// <summary>
		/// Determines if a component of type T is attached to this game object.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public bool HasComponent<T>()
		{
			// Both the active and the pending lists are checked, so a component registered this
			// frame counts as attached.
			bool result = _components.OfType<T>().Any();

			if (!result)
			{
				result = _componentsAddedLastUpdate.OfType<T>().Any();
			}

			return result;
		}
	}
}
