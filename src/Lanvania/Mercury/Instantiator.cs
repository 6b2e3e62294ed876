/*
 * Creates, destroys and looks up Unity objects while making sure new scripts get their Zenject
 * dependencies. Instantiated objects and added components are passed to the container for
 * injection before they are returned, so callers receive them already injected.
 */
using System.Collections.Generic;

using UnityEngine;

using ValneRex;

using Zenject;

namespace Lanvania.Mercury
{
	public class Instantiator : IInstantiator
	{
		private DiContainer _container;

		public Instantiator(DiContainer container)
		{
			_container = container;
		}

		public GameObject Instantiate(GameObject gameObject)
		{
			var liveGameObject = GameObject.Instantiate(gameObject);
			// GetComponentsInChildren with includeInactive also returns components on inactive
			// children, so they are injected too.
			InjectThese(liveGameObject.GetComponentsInChildren<MonoBehaviour>(true));
			return liveGameObject;
		}

		public void Destroy(GameObject gameObject)
		{
			GameObject.Destroy(gameObject);
		}

		public T AddComponent<T>(GameObject go)
			where T : MonoBehaviour
		{
			var component = go.AddComponent<T>();
			InjectThese(new MonoBehaviour[] { component });
			return component;
		}

		/// <summary>
		/// Scans only MonoBehaviour components, so T may be an interface they implement. Returns
		/// the first match, or default(T) with a warning when there is none.
		/// </summary>
		public T GetComponent<T>(GameObject go)
		{
			var components = go.GetComponents<MonoBehaviour>();

			for (int i = 0; i < components.Length; ++i)
			{
				if (components[i] is T)
						return (T)(object)components[i];
			}

			Debug.LogWarning("Unable to find Component of type " + typeof(T) + " attached to " + go.name);
			return default(T);
		}

		public List<T> GetComponents<T>(GameObject go)
		{
			var componentList = new List<T>();
			var components = go.GetComponents<MonoBehaviour>();

			for (int i = 0; i < components.Length; ++i)
			{
				if (components[i] is T)
					componentList.Add((T)(object)components[i]);
			}

			return componentList;
		}
		
		private void InjectThese(MonoBehaviour[] toInject)
		{
			for (int i = 0; i < toInject.Length; i++)
				_container.Inject(toInject[i]);
		}
	}
}
